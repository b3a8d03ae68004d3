/*
 * Logs each achievement unlock and, only when SteamManager reports it is initialized, passes the
 * achievement name to Steam user stats.
 */
using UnityEngine;
using Steamworks;

public static class AchievementManager
{

    public static void UnlockAchievement(string achievement)
    {

        Debug.Log("Unlocked achievement: " + achievement);

        if (SteamManager.Initialized)
        {
            UnlockSteamAchievement(achievement);
            return;
        }
    }




    static void UnlockSteamAchievement(string achievement)
    {
        SteamUserStats.SetAchievement(achievement);
    }



}
