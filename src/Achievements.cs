/*
 * Achievement types whose completion flag is persisted in Prefs under "Achievement" plus the id.
 * Each subclass tests a condition on its LevelPack and subscribes to the pack's onLevelComplete
 * only while it is not yet completed. On a relevant event it re-evaluates Completed(); once that
 * is true it unsubscribes and raises onCompleted. Completed() both tests and records, so a true
 * result is written to Prefs and later checks skip the pack.
 */
using System;
using UnityEngine;
using P31RestKit;

public class Achievement
{
	/// <summary>
	/// Invoked with this achievement when a pack event makes it complete; AchievementManager
	/// subscribes here to unlock it.
	/// </summary>
	public Action<Achievement> onCompleted;
	public string id;

	public Achievement( string id )
	{
		this.id = id;
	}

	/// <summary>
	/// Backed by Prefs, so the flag survives restarts and is shared by any instances with the same
	/// id.
	/// </summary>
	protected bool completed
	{
		get
		{
			return Prefs.GetBool( "Achievement" + id );
		}
		set
		{
			Prefs.SetBool( "Achievement" + id, value );
		}
	}

	public virtual bool Completed()
	{
		return completed;
	}

}

public class AchievementLevelComplete : Achievement
{

	public LevelPack pack;
	public int level;
	public int stars;

	public AchievementLevelComplete( string id, LevelPack pack, int level, int stars ) : base( id )
	{
		this.pack = pack;
		this.level = level;
		this.stars = stars;
		// Achievements already completed never subscribe, so they never raise onCompleted again.
		if( !completed )
		{
			RegisterListeners();
		}
	}

	public override bool Completed()
	{
		if( !completed )
		{
			// The comparison is strict: with stars 2, a level scoring 3 completes and one scoring
			// 2 does not. The assignment writes the result to Prefs even when it is false.
			completed = pack.GetStarsForLevel( level ) > stars;
		}
		return completed;

	}

	protected virtual void RegisterListeners()
	{
		pack.onLevelComplete += OnLevelComplete;
	}

	protected virtual void UnregisterListeners()
	{
		pack.onLevelComplete -= OnLevelComplete;
	}

	/// <summary>
	/// The event's stars argument is ignored; Completed() rereads the level's stars from the pack.
	/// </summary>
	void OnLevelComplete( LevelPack pack, int level, int stars )
	{
		if( pack != this.pack )
		{
			return;
		}
		if( level != this.level )
		{
			return;
		}
		if( Completed() )
		{
			// Unsubscribing before raising keeps a later level event from firing onCompleted a
			// second time.
			UnregisterListeners();
			if( onCompleted != null )
			{
				onCompleted( this );
			}
		}
	}
}

public class AchievementPackComplete : Achievement
{

	public LevelPack pack;

	public AchievementPackComplete( string id, LevelPack pack ) : base( id )
	{
		this.pack = pack;

		if( !completed )
		{
			RegisterListeners();
		}
	}

	public override bool Completed()
	{
		if( !completed )
		{
			// Completion is exactly what pack.IsCompleted reports at the time of the check.
			completed = pack.IsCompleted();
		}
		return completed;
	}

	protected virtual void RegisterListeners()
	{
		pack.onLevelComplete += OnLevelComplete;
	}

	protected virtual void UnregisterListeners()
	{
		pack.onLevelComplete -= OnLevelComplete;
	}

	protected virtual void OnLevelComplete( LevelPack pack, int level, int stars )
	{
		if( pack != this.pack )
		{
			return;
		}
		if( Completed() )
		{
			UnregisterListeners();
			if( onCompleted != null )
			{
				onCompleted( this );
			}
		}
	}
}

public class AchievementPackStars : Achievement
{

	public LevelPack pack;
	public int stars;

	public AchievementPackStars( string id, LevelPack pack, int stars ) : base( id )
	{
		this.pack = pack;
		this.stars = stars;

		if( !completed )
		{
			RegisterListeners();
		}
	}

	public override bool Completed()
	{
		if( !completed )
		{
			if( ServerData.debugLog )
			{
				Debug.Log( "Pack stars : " + pack.GetNumberOfStars() + " goal " + stars );
			}
			// The comparison is inclusive: with a goal of 30, a pack total of exactly 30
			// completes.
			completed = pack.GetNumberOfStars() >= stars;
		}

		return completed;
	}

	protected virtual void RegisterListeners()
	{
		pack.onLevelComplete += OnLevelComplete;
	}

	protected virtual void UnregisterListeners()
	{
		pack.onLevelComplete -= OnLevelComplete;
	}

	/// <summary>
	/// Any level finished in this pack triggers a recheck of the pack's total stars, whichever
	/// level it was.
	/// </summary>
	protected virtual void OnLevelComplete( LevelPack pack, int level, int stars )
	{
		if( pack != this.pack )
		{
			return;
		}
		if( Completed() )
		{
			UnregisterListeners();
			if( onCompleted != null )
			{
				onCompleted( this );
			}
		}
	}
}
