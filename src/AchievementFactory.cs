/*
 * Builds one Achievement subclass from a Hashtable record. The nested "Event" table supplies the
 * type, an optional pack name, the level and the star goal, while the outer record supplies the
 * identifier. An unknown type yields null.
 */
using System.Collections;
using UnityEngine;

public class AchievementFactory
{
	const string ID_KEY = "GooglePlayId";

	public Achievement MakeAchievement( Hashtable data )
	{
		Hashtable definition = data["Event"] as Hashtable;
		Achievement achievement = null;

		LevelPack pack = null;

		if( definition.ContainsKey( "Pack" ) )
		{
			pack = PackManager.GetInstance().GetPack(
					definition["Pack"].ToString() );

			// A pack name that PackManager cannot resolve is only logged, and construction carries
			// on with a null pack.
			if( pack == null )
			{
				Debug.LogError( "Missing Pack " + definition["Pack"].ToString() );
			}
		}

		// Missing Level or Stars keys default to 0. Present values pass through UVUtil.ToLong and
		// are then narrowed to int.
		int level = definition.ContainsKey( "Level" ) ? (int)UVUtil.ToLong( definition["Level"] ) : 0;		
		int stars = definition.ContainsKey( "Stars" ) ? (int)UVUtil.ToLong( definition["Stars"] ) : 0;
		string id = data[ID_KEY].ToString();

		switch( definition["Type"].ToString() )
		{
			case "LevelComplete":
				achievement = new AchievementLevelComplete( id,
					                                            pack,
					                                            level,
					                                            stars );

				break;
			case "PackComplete":
				achievement = new AchievementPackComplete( id,
					                                            pack );
				break;
			case "PackStars":
				achievement = new AchievementPackStars( id,
					                                            pack,
					                                            stars );

				break;
			// An unrecognised Type leaves achievement null, and that null is what the caller
			// receives.
			default:
				break;
		}

		return achievement;
	}
}
