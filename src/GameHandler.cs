/*
 * Keeps one GameHandler alive across scenes. It owns the player's save data, which is stored as
 * JSON in saveFile.json under Application.persistentDataPath. Awake claims the static _instance
 * and loads the file, and any later copies destroy themselves; Start then applies the saved
 * volumes to the AudioMixer. Each setter writes to _playerData and saves immediately. It also
 * checks level completion against _levelProperties and forwards numbered achievements to
 * SteamAchievements when that exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.IO;

public class GameHandler : MonoBehaviour
{
    public static GameHandler _instance;
    public PlayerData _playerData;

    public AudioMixer _mixer;

    public List<LevelProperties> _levelProperties;

    [System.Serializable]
    public class PlayerData
    {
        public bool[] levelCompletion;
        public int[] levelCollectibles;
        public int[] levelLowestDeaths;
        public float[] levelBestTime;
        public int[] levelBestScore;

        public bool showTimer, showDeath, showCollectibles;

        public string bindings;

        public float generalVolume, musicVolume, sfxVolume;

        public bool hardcoreMode;

        public int language = -1;
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            // Loading in Awake fills _playerData before Start methods, such as those of
            // GameManager and InputsManager, read it.
            Load();
        }
        else
            Destroy(gameObject);

    }

    private void Start()
    {
        SetVolume();
    }

    [ContextMenu("Save")]
    public void Save()
    {
        string json = JsonUtility.ToJson(_playerData);
        File.WriteAllText(Application.persistentDataPath + "/saveFile.json", json);
        print("Saved");
        // Save reads the file straight back, so _playerData is replaced by a new parsed object,
        // and references held to the old object or its arrays stop following later changes.
        Load();
    }

    public void Load()
    {
        if (!File.Exists(Application.persistentDataPath + "/saveFile.json"))
        {
            // With no file, CreateFile fills in the current _playerData and saves it, and the
            // saved file is then read as usual.
            CreateFile();
        }
        string json = File.ReadAllText(Application.persistentDataPath + "/saveFile.json");
        _playerData = JsonUtility.FromJson<PlayerData>(json);
        // A parsed file with an empty levelCompletion array is rebuilt with defaults, overwriting
        // every saved field except language.
        if (_playerData.levelCompletion.Length == 0)
            CreateFile();
    }

    public void CreateFile()
    {
        // Every per-level array has Constants.LEVELCOUNT entries and is indexed by level ID;
        // language is not touched here, so it survives a reset.
        _playerData.levelCompletion = new bool[Constants.LEVELCOUNT];
        _playerData.levelCollectibles = new int[Constants.LEVELCOUNT];
        _playerData.levelLowestDeaths = new int[Constants.LEVELCOUNT];
        _playerData.levelBestTime = new float[Constants.LEVELCOUNT];
        _playerData.levelBestScore = new int[Constants.LEVELCOUNT];

        _playerData.showTimer = false;
        _playerData.showDeath = false;
        _playerData.showCollectibles = false;

        _playerData.bindings = string.Empty;

        _playerData.generalVolume = 1;
        _playerData.musicVolume = 1;
        _playerData.sfxVolume = 1;

        _playerData.hardcoreMode = false;
        // Save ends by calling Load, so a missing file leads to Load, CreateFile, Save and then a
        // nested Load.
        Save();
    }

    public bool AllLevelCompleted()
    {
        // An empty completion array counts as all levels completed.
        for (int i = 0; i < _playerData.levelCompletion.Length; i++)
        {
            if (!_playerData.levelCompletion[i])
                return false;
        }
        return true;
    }

    public bool AllLevelCompletedPerfectly()
    {
        // The loop runs over _levelProperties.Count while indexing the save arrays, so
        // _levelProperties must not have more entries than LEVELCOUNT. A level counts as perfect
        // when it is completed with zero deaths, all of its collectibles, and a best time within
        // _wantedTime.
        for (int i = 0; i < _levelProperties.Count; i++)
        {
            if (!_playerData.levelCompletion[i] || _playerData.levelLowestDeaths[i] > 0 || _playerData.levelCollectibles[i] < _levelProperties[i]._collectiblesCount || _playerData.levelBestTime[i] > _levelProperties[i]._wantedTime)
                return false;
        }
        return true;
    }

    public void SetShowTimer(bool wantedState)
    {
        _playerData.showTimer = wantedState;
        Save();
    }

    public void SetShowCollectibles(bool wantedState)
    {
        _playerData.showCollectibles = wantedState;
        Save();
    }

    public void SetShowDeath(bool wantedState)
    {
        _playerData.showDeath = wantedState;
        Save();
    }

    public void SetVolume()
    {
        // Converts linear 0..1 volume to decibels as 20·log10(v), clamped to -80..0: 0.5 gives
        // about -6.02 dB, and 0 gives negative infinity, which clamps to -80. Each name must be an
        // exposed parameter of _mixer.
        _mixer.SetFloat("General", Mathf.Clamp(20 * Mathf.Log10(_playerData.generalVolume), -80, 0));
        _mixer.SetFloat("MusicVolume", Mathf.Clamp(20 * Mathf.Log10(_playerData.musicVolume), -80, 0));
        _mixer.SetFloat("SFXVolume", Mathf.Clamp(20 * Mathf.Log10(_playerData.sfxVolume), -80, 0));
    }

    public void SetLanguage()
    {
        _playerData.language = (int)Translation.currentLanguage;
        Save();
    }

    public void UnlockSteamAchievement(int ID)
    {
        if (!SteamAchievements._instance)
            return;
        // IDs are zero-padded to two digits: 7 becomes "achievement_07" and 12 becomes
        // "achievement_12".
        SteamAchievements._instance.UnlockSteamAchievement("achievement_" + ((ID < 10) ? "0" : string.Empty) + ID);
    }

    public void ClearSteamAchievement(int ID)
    {
        if (!SteamAchievements._instance)
            return;
        SteamAchievements._instance.DEBUG_LockSteamAchievements("achievement_" + ((ID < 10) ? "0" : string.Empty) + ID);
    }

    [ContextMenu("Clear")]
    public void ClearSteamAchievements()
    {
        // Clears achievement IDs 0 through 9.
        for (int i = 0; i < 10; i++)
        {
            ClearSteamAchievement(i);
        }
    }

    [ContextMenu("Unlock")]
    public void UnlockTest()
    {
        UnlockSteamAchievement(0);
    }
}
