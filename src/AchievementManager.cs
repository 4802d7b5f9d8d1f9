/*
 * Unity singleton that loads achievements once the level packs are ready and reports them to Play
 * Game Services. Start adds an AchievementSettings component if none is held and waits frame by
 * frame until PackManager is ready. It then builds the list and subscribes to sign-in, which
 * resyncs, and to each achievement's completion, which unlocks. ShowAchievements signs in first
 * when needed and shows the achievements UI once that attempt ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UVComponent.Architecture;

public class AchievementManager : MonoBehaviour
{

    public static AchievementManager instance;

    AchievementSettings settings;
    List<Achievement> achievements;

    void Awake( )
    {
        // A second instance only logs an error; the newer object still replaces instance.
        if( instance != null )
        {
            Debug.LogError( "Singleton Violation AchievementManager" );
        }

        instance = this;
    }

    IEnumerator Start( )
    {
        if( settings == null )
        {
            settings = gameObject.AddComponent<AchievementSettings>( );
        }

        // Yielding resumes the coroutine on the next frame. The factory looks packs up through
        // PackManager, so the list is built only after it reports ready.
        while( !PackManager.IsReady( ) )
        {
            yield return true;
        }

        achievements = settings.GetAchievements( );
        if( ServerData.debugLog )
        {
            Debug.Log( achievements.Count + " achievements added" );
        }

        // Both subscriptions happen only after the list exists, because each handler iterates or
        // is attached per achievement.
        PlayGameServicesManager.instance.onSignedIn += SyncAchievements;
        RegisterListeners( );
    }

    void RegisterListeners( )
    {
        foreach( Achievement achievement in achievements )
        {
            achievement.onCompleted += OnAchievementComplete;
        }
    }

    void OnAchievementComplete( Achievement achievement )
    {
        Debug.Log( "Achievement Complete ! " + achievement.id );
        PlayGameServices.unlockAchievement( achievement.id, true );
    }

    public void ShowAchievements( )
    {
        if( !PlayGameServices.isSignedIn( ) )
        {
            // The same handler serves success and failure, so the achievements UI is requested
            // whichever way the sign-in attempt ends.
            PlayGameServicesManager.instance.onSignedIn += ShowAchieventsIfLoggedIn;
            PlayGameServicesManager.instance.onLoginFailed += ShowAchieventsIfLoggedIn;
            PlayGameServicesManager.instance.SignIn( false );
        }
        else
        {
            PlayGameServices.showAchievements( );
        }
    }

    void ShowAchieventsIfLoggedIn( )
    {
        // Both subscriptions are removed before showing, so one ShowAchievements request produces
        // one display.
        PlayGameServicesManager.instance.onSignedIn -= ShowAchieventsIfLoggedIn;
        PlayGameServicesManager.instance.onLoginFailed -= ShowAchieventsIfLoggedIn;
        PlayGameServices.showAchievements( );
    }

    void SyncAchievements( )
    {
        // On every sign-in, each achievement whose Completed() returns true is unlocked again,
        // which covers completions recorded while signed out.
        foreach( Achievement achievement in achievements )
        {
            if( achievement.Completed( ) )
            {
                PlayGameServices.unlockAchievement( achievement.id, false );
            }
        }
    }
}
