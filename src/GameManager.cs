/*
 * Runs a single level. It tracks time, deaths, collectibles, the respawn checkpoint, pause state
 * and music, and when the level ends it scores the run, writes records into GameHandler's save
 * data and unlocks achievements. Start locks the character, fades in the start music and copies
 * the display options from the save. Update advances the timer and reads the pause and restart
 * inputs only while _inGame is true, and EndLevel clears that flag. Pausing freezes
 * Time.timeScale, pauses the music and forces every score counter on screen, while unpausing
 * restores the earlier choices and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameManager : MonoBehaviour
{
    public static GameManager _instance;

    /// <summary>
    /// Also indexes the per-level arrays in GameHandler's PlayerData; achievements 5, 6, 7 and 9
    /// are only checked when it is above 0.
    /// </summary>
    public int _levelID;//Used for Steam Achievements
    public int _checkpointID;
    public Vector3 _respawnPosition;

    public float _musicActivationDuration = 1;

    //Music
    public bool _inGame;
    public List<AudioSource> _startSources;
    public List<AudioSpecific> _audioSpecifics;
    public AudioSource[] _musicSources;
    /// <summary>
    /// Matches _musicSources index by index; FindMusicSources sizes both together, and
    /// SetMusicPauseTo relies on the two having equal lengths.
    /// </summary>
    public bool[] _isSourcePlaying;

    [Header("Score")]
    public int _collectibleCount;
    public int _deathCount;
    public float _time;
    private int _collectibleScore, _deathScore, _timeScore, _totalScore;

    /// <summary>
    /// Holds the timer, death and collectible visibility, in that order, while pausing forces all
    /// three on.
    /// </summary>
    public bool[] _scoreShowState = new bool[3];
    public bool ShowTimer
    {
        get { return _showTimer; }
        // ShowTimer shows or hides the parent of _timeUI, while the other two properties toggle
        // their own objects.
        set { _showTimer = value; _timeUI.transform.parent.gameObject.SetActive(value);
        }
    }
    public bool ShowDeath
    {
        get { return _showDeath; }
        set { _showDeath = value; _deathUI.gameObject.SetActive(value); }
    }
    public bool ShowCollectible
    {
        get { return _showCollectible; }
        set { _showCollectible = value; _collectibleUI.gameObject.SetActive(value); }
    }


    #region UI
    public GameObject _collectibleUI;
    public Text _deathUI;
    public Text _timeUI;
    public Image _wagonImage;

    private bool _paused = false;
    public GameObject _pauseUI;
    public Button _continue;

    public GameObject _pauseButton;
    public bool _usePauseButton = false;

    public LevelRecap _recap;
    #endregion

    public LevelProperties _levelProperties;

    bool _showTimer, _showDeath, _showCollectible;

    private InputsManager _inputs;

    private void Awake()
    {
        // Since a destroyed Unity object compares equal to null, the GameManager in a freshly
        // loaded scene replaces one from the unloaded scene.
        if (_instance == null)
            _instance = this;
    }

    private void Start()
    {
        if (_pauseUI)
            _pauseUI.SetActive(false);
        if(_usePauseButton && _pauseButton)
            _pauseButton.SetActive(true);

        _inputs = InputsManager._instance;

        foreach (AudioSource source in _startSources)
        {
            source.playOnAwake = true;
            // Each start source is silenced and then tweened up to full volume. Because the
            // foreach variable is fresh on each pass, every lambda targets its own source.
            source.volume = 0;
            DOTween.To(() => source.volume, x => source.volume = x, 1, _musicActivationDuration).Play();
        }

        // The character's spawn position is the first respawn point, and the character starts
        // locked.
        _respawnPosition = CharacterController.instance.transform.position;
        CharacterController.instance._locked = true;

        // Uses the same layout as ToTimerString with size 30, so a time of 0 shows
        // "0:00<size=30>.00</size>".
        _timeUI.text = string.Format("{0}:{1:00}<size=30>.{2:00}</size>", ((int)_time / 60), ((int)_time % 60), (((int)(_time * 100) % 100)));
        _deathUI.text = "x " + _deathCount;
        // Without a GameHandler, the score UI objects keep the active state they have in the
        // scene.
        if (GameHandler._instance)
        {
            ShowTimer = GameHandler._instance._playerData.showTimer;
            ShowCollectible = GameHandler._instance._playerData.showCollectibles;
            ShowDeath = GameHandler._instance._playerData.showDeath;
        }

        if (Pointer._instance)
            Pointer._instance.Disable();
    }

    void Update()
    {
        if (_inGame)
        {
            if (!CharacterController.instance._inWagon)
                _time = Mathf.Clamp(_time + Time.deltaTime, 0, 3599);
            _wagonImage.enabled = CharacterController.instance._inWagon;
            if (_timeUI.gameObject.activeSelf)
                _timeUI.text = _time.ToTimerString();

            // Update keeps running while Time.timeScale is 0, so the same Pause input also resumes
            // the game.
            if (_inputs._OtherActions.Pause.WasPressed)
                TogglePause();

            if (_inputs._OtherActions.Restart.WasPressed)
                Restart();

        }
    }

    public void CheckpointReached(int id, Vector3 position)
    {
        // Checkpoints are ignored in hardcore mode or when there is no GameHandler, so the respawn
        // point stays at the start position.
        if (GameHandler._instance && !GameHandler._instance._playerData.hardcoreMode)
        {
            _checkpointID = id;
            _respawnPosition = position;
        }
    }

    public void ActivateMusic(List<AudioSource> toEnable, List<AudioSource> toDisable, float duration)
    {
        // Either list may be null. Enabled sources start playing if they were stopped and fade to
        // volume 1, while disabled sources fade to 0 but keep playing.
        if (toEnable != null)
        {
            foreach (var aS in toEnable)
            {
                if (!aS.isPlaying)
                    aS.Play();
                DOTween.To(() => aS.volume, x => aS.volume = x, 1, duration).Play();
            }
        }

        if (toDisable != null)
        {
            foreach (var aS in toDisable)
            {
                DOTween.To(() => aS.volume, x => aS.volume = x, 0, duration).Play();
            }
        }
    }

    public void DisableAllMusic(float duration, TweenCallback callback)
    {
        // Every source fades to 0, but only the last one's tween invokes callback; with an empty
        // _musicSources the callback never runs.
        for (int i = 0; i < _musicSources.Length; i++)
        {
            AudioSource source = _musicSources[i];
            if (i == _musicSources.Length - 1)
                source.DOFade(0, duration).Play().OnComplete(() => callback.Invoke());
            else
                DOTween.To(() => source.volume, x => source.volume = x, 0, duration).Play();
        }
    }

    public void ResetAudioSpecifics()
    {
        foreach (var aS in _audioSpecifics)
        {
            aS.Reset();
        }
    }

    public void TogglePause()
    {
        _paused = !_paused;

        if (_paused)
        {
            Time.timeScale = 0;
            SetMusicPauseTo(true);
            SetScoreUI(true);
            // This runs even when _usePauseButton is false, so _pauseButton must always be
            // assigned.
            _pauseButton.SetActive(false);
            if (Pointer._instance)
                Pointer._instance.Enable();
            _continue.Select();
        }
        else
        {
            Time.timeScale = 1;
            SetMusicPauseTo(false);
            SetScoreUI(false);
            if (_usePauseButton)
                _pauseButton.SetActive(true);
            if (Pointer._instance)
                Pointer._instance.Disable();
            EventSystem.current.SetSelectedGameObject(null);
            // Resuming writes the save file through GameHandler when one exists.
            Save();
        }
    }

    private void SetScoreUI(bool wantedState)
    {
        _pauseUI.SetActive(wantedState);
        // The current choices must be stored before the properties below are forced to true;
        // otherwise resuming would restore the forced values.
        if (wantedState)
        {
            _scoreShowState[0] = _showTimer;
            _scoreShowState[1] = _showDeath;
            _scoreShowState[2] = _showCollectible;
        }
        ShowTimer = wantedState ? true : _scoreShowState[0];
        ShowDeath = wantedState ? true : _scoreShowState[1];
        ShowCollectible = wantedState ? true : _scoreShowState[2];
    }

    public void BackToMenu()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }

    public void Restart()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void SetMusicPauseTo(bool wantedState)
    {
        for (int i = 0; i < _musicSources.Length; i++)
        {

            // This reads the flag recorded at pause before the line below overwrites it with
            // false, so only the sources that were playing are played again.
            if (!wantedState && _isSourcePlaying[i])
                _musicSources[i].Play();

            _isSourcePlaying[i] = wantedState ? _musicSources[i].isPlaying : false;//Put the music playing check in the array : true or false

            if (wantedState && _musicSources[i].isPlaying)
                _musicSources[i].Pause();
        }
    }

    public void CollectiblePicked()
    {
        _collectibleCount++;
        // Unlocks achievement 5 once the count reaches the level's required collectibles, and
        // again on each later pickup.
        if (_levelID > 0 && _collectibleCount >= _levelProperties._collectiblesCount)
            GameHandler._instance.UnlockSteamAchievement(5);
    }

    public void IncreaseDeathCount()
    {
        // The death counter is capped at 999.
        _deathCount = Mathf.Clamp(_deathCount + 1, 0, 999);
        _deathUI.text = "x " + _deathCount;
    }

    public void EndLevel()
    {
        _inGame = false;
        CharacterController.instance.Victory();

        // SetUpScore must run before SetUpHandler, because SetUpHandler records the _totalScore it
        // computes.
        SetUpScore();

        if (GameHandler._instance)
            SetUpHandler();
        // The recap is shown with or without a GameHandler; achievements need one.
        StartCoroutine(DisplayENDUI());
        if (!GameHandler._instance)
            return;
        GameHandler._instance.UnlockSteamAchievement(_levelProperties._steamAchievementID);
        if (_levelID > 0)
        {
            if (_deathCount <= 0)
                GameHandler._instance.UnlockSteamAchievement(6);
            if (_time <= _levelProperties._wantedTime)
                GameHandler._instance.UnlockSteamAchievement(7);
            if (_time <= _levelProperties._wantedTime && _deathCount <= 0 && _collectibleCount >= _levelProperties._collectiblesCount)
                GameHandler._instance.UnlockSteamAchievement(9);
        }
        // These read save data that SetUpHandler has just updated, so finishing the last level
        // counts toward them.
        if (GameHandler._instance.AllLevelCompleted())
            GameHandler._instance.UnlockSteamAchievement(4);
        if (GameHandler._instance.AllLevelCompletedPerfectly())
            GameHandler._instance.UnlockSteamAchievement(8);
    }

    IEnumerator DisplayENDUI()
    {
        // WaitForSeconds uses scaled time; EndLevel leaves timeScale unchanged, so the recap
        // appears after 4 seconds.
        yield return new WaitForSeconds(4);
        if (Pointer._instance)
            Pointer._instance.Enable();
        _recap.Display();
    }

    void SetUpScore()
    {
        if (_recap)
            _recap.gameObject.SetActive(true);
        // Integer division happens before multiplication, so remainders are lost: a best value of
        // 1000 over 3 collectibles gives 333 each, or 999 for all three. A _collectiblesCount or
        // _maxDeath of 0 throws DivideByZeroException.
        _collectibleScore = Constants.BESTCOLLECTIBLESCOREVALUE / _levelProperties._collectiblesCount * _collectibleCount;
        // The death score falls in steps from BESTDEATHSCOREVALUE to 0 at _maxDeath deaths and
        // clamps at 0 beyond that. The time score does the same against Constants.MAXTIME, using
        // whole seconds.
        _deathScore = Mathf.Clamp(Constants.BESTDEATHSCOREVALUE - Constants.BESTDEATHSCOREVALUE / _levelProperties._maxDeath * _deathCount, 0, int.MaxValue);
        _timeScore = Mathf.Clamp(Constants.BESTTIMESCOREVALUE - Constants.BESTTIMESCOREVALUE / Constants.MAXTIME * (int)_time, 0, int.MaxValue);

        // The collectible bonus is given only for exactly 3 collected, whatever
        // _levelProperties._collectiblesCount is.
        if (_collectibleCount == 3)
            _collectibleScore += Constants.COLLECTIBLEBONUS;
        if (_deathCount == 0)
            _deathScore += Constants.DEATHBONUS;
        if (_time <= _levelProperties._wantedTime)
            _timeScore += Constants.TIMEBONUS;

        _totalScore = _collectibleScore + _deathScore + _timeScore;

        print("COLLECTIBLE SCORE : " + _collectibleScore);
        print("DEATH SCORE : " + _deathScore);
        print("TIME SCORE : " + _timeScore);
        print("TOTAL SCORE : " + _totalScore);
        _recap.SetUI(_levelID, _collectibleCount, _time, _deathCount, _totalScore);
    }

    void SetUpHandler()
    {
        // Keeps the best records per level. For a level not yet completed, deaths and time are
        // written unconditionally, because their stored 0 would otherwise always beat the run. The
        // completion flag is set only after these checks, which is why they can still use it.
        if (GameHandler._instance._playerData.levelCollectibles[_levelID] < _collectibleCount)
            GameHandler._instance._playerData.levelCollectibles[_levelID] = _collectibleCount;
        if (GameHandler._instance._playerData.levelLowestDeaths[_levelID] > _deathCount || !GameHandler._instance._playerData.levelCompletion[_levelID])
            GameHandler._instance._playerData.levelLowestDeaths[_levelID] = _deathCount;
        if (GameHandler._instance._playerData.levelBestTime[_levelID] > _time || !GameHandler._instance._playerData.levelCompletion[_levelID])
            GameHandler._instance._playerData.levelBestTime[_levelID] = _time;
        if (GameHandler._instance._playerData.levelBestScore[_levelID] < _totalScore)
            GameHandler._instance._playerData.levelBestScore[_levelID] = _totalScore;

        if (!GameHandler._instance._playerData.levelCompletion[_levelID])
            GameHandler._instance._playerData.levelCompletion[_levelID] = true;

        GameHandler._instance.Save();
    }

    [ContextMenu("SetMusicSources")]
    public void FindMusicSources()
    {
        // Collects every active AudioSource in the loaded scenes, not just the music, and resizes
        // _isSourcePlaying to match.
        _musicSources = FindObjectsOfType<AudioSource>();
        _isSourcePlaying = new bool[_musicSources.Length];
    }

    public void Save()
    {
        if (GameHandler._instance)
            GameHandler._instance.Save();
    }
}
