/*
 * Unlocks or clears a Steam achievement by name and stores the stats at once; both calls return
 * early unless SteamManager reports Steam as initialized. The first instance to wake fills
 * _instance and survives scene loads.
 */
using Steamworks;
using UnityEngine;

public class SteamAchievements : MonoBehaviour
{
    public static SteamAchievements _instance;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void UnlockSteamAchievement(string name)
    {
        if (!SteamManager.Initialized)
            return;
        SteamUserStats.SetAchievement(name);
        SteamUserStats.StoreStats();
    }

    public void DEBUG_LockSteamAchievements(string name)
    {
        if (!SteamManager.Initialized)
            return;
        SteamUserStats.ClearAchievement(name);
        SteamUserStats.StoreStats();
    }
}
