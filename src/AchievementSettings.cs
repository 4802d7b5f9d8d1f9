/*
 * MonoBehaviour that exposes the "AchievementsManager" section of LocalSettings and turns its
 * "Achievements" list into Achievement objects through AchievementFactory. Awake loads that
 * section, so GetAchievements depends on Awake having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementSettings : MonoBehaviour
{

    static readonly string ACHIEVEMENT_MANAGER_KEY = "AchievementsManager";

    Hashtable localSettings;

    /// <summary>
    /// Returns the loaded table as is, or null when Awake found no section.
    /// </summary>
    public Hashtable settings
    {
        get
        {
            if( localSettings == null )
            {
                return null;
            }
            else
            {
                return localSettings;
            }
        }
    }

    public bool debugLog
    {
        get
        {
            return ServerData.debugLog;
        }

    }


    void Awake( )
    {
        localSettings = (Hashtable)LocalSettings.GetSettings( )[ACHIEVEMENT_MANAGER_KEY];

        if( localSettings == null )
        {
            Debug.LogError( "No Achievements Data found" );
        }
    }

    public List<Achievement> GetAchievements( )
    {
        AchievementFactory factory = new AchievementFactory( );
        List<Achievement> achievements = new List<Achievement>( );
        // Each entry of the list is cast to Hashtable. A null result from the factory for an
        // unknown type is still added to the list.
        ArrayList achievementsData = settings["Achievements"] as ArrayList;

        foreach( Hashtable data in achievementsData )
        {
            achievements.Add( factory.MakeAchievement( data ) );
        }

        return achievements;
    }
}
