// Stand-in for Steam (Steamworks.NET and its SteamManager): the Steam client is a service that is not
// rebuilt here; Steam counts as running while a SteamManager is in the scene, achievements live in memory.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;

    public static string Language = "english";

    public static bool InstanceIsNull { get { return s_instance == null; } }
    public static bool Initialized { get { return s_instance != null; } }

    void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();

        public static bool SetAchievement(string name)
        {
            if (!SteamManager.Initialized) return false;
            s_achievements[name] = true;
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (!SteamManager.Initialized) return false;
            s_achievements[name] = false;
            return true;
        }

        public static bool StoreStats()
        {
            return SteamManager.Initialized;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = SteamManager.Initialized && s_achievements.TryGetValue(name, out bool a) && a;
            return SteamManager.Initialized;
        }
    }
}
