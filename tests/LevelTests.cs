/*
 * Tests levels and whole-game services through the scenes that Scenes.Register sets up. The player
 * is steered with simulated keys, gamepad controls and touches while Engine frames are stepped.
 * Play loads a scene and runs 2.2 seconds; L1 shows the player is unlocked and in game by then, so
 * later steps start from live play. Until stops after 400 frames, so a condition that never comes
 * true leads to a failed assert rather than a hang. Most tests finish by requiring Engine.Errors
 * to be empty. The rules section builds small scenes through Kit.Scene to check scoring,
 * checkpoints, translation and the save file.
 */
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using InControl;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Kit;

// Level jobs L1-L3, L5-L7, L10, L11, the whole-game jobs G1-G3, then the rules they rest on.
public class LevelTests
{
    static CharacterController P => CharacterController.instance;
    static Vector3 Pos => P.transform.position;
    /// <summary>
    /// This is the save file inside the per-test folder that Fresh created.
    /// </summary>
    static string SaveFile => Path.Combine(Application.persistentDataPath, "saveFile.json");

    static GameManager Play(int scene = 1)
    {
        Kit.Fresh(); Scenes.Register(); SceneManager.LoadScene(scene); Engine.RunSeconds(2.2f);
        return GameManager._instance;
    }

    /// <summary>
    /// The 400-frame cap ends the loop even when done never becomes true.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 400 && !done(); i++) Engine.Frame(); }

    /// <summary>
    /// The key is released even if the condition was never met, so it does not stay held into the
    /// next step.
    /// </summary>
    static void Hold(KeyCode key, Func<bool> done) { Input.SetKey(key, true); Until(done); Input.SetKey(key, false); }

    static void Click(string name) { Find<Button>(name).onClick.Invoke(); }

    /// <summary>
    /// The id is appended to "achievement_0", so 9 becomes "achievement_09"; only the out flag is
    /// returned and the call's own result is ignored.
    /// </summary>
    static bool Achieved(int id) { SteamUserStats.GetAchievement("achievement_0" + id, out bool a); return a; }

    [Fact]
    public void L1_LevelStart()
    {
        // The first load makes GameHandler exist so the flags can be set, and the reload starts
        // the level with both flags already on.
        Kit.Fresh(); Scenes.Register(); SceneManager.LoadScene(1); Engine.Frame();
        GameHandler._instance.SetShowTimer(true);
        GameHandler._instance.SetShowCollectibles(true);
        SceneManager.LoadScene(1); Engine.Frame();
        var game = GameManager._instance;
        var music = game._startSources[0];
        var vcam = Object.FindObjectOfType<CinemachineVirtualCamera>();
        // Right after loading, the music is playing but quiet, the camera is zoomed in below size
        // 1, and the player is locked out of play.
        Assert.True(music.isPlaying && music.volume < 0.1f && vcam.m_Lens.OrthographicSize < 1);
        Assert.True(P._locked && !game._inGame);
        Engine.RunSeconds(1.1f);
        // After 1.1 seconds the music is at full volume but the player is still locked; after 2.2
        // seconds the lens is at 10, the player is free and the timer is running.
        Assert.Equal(1, music.volume, 3);
        Assert.True(P._locked);
        Engine.RunSeconds(1.1f);
        Assert.Equal(10, vcam.m_Lens.OrthographicSize, 3);
        Assert.True(!P._locked && game._inGame && game._time > 0);
        Assert.Equal(game._time.ToTimerString(), game._timeUI.text);
        Assert.True(game._timeUI.transform.parent.gameObject.activeSelf && game._collectibleUI.activeSelf);
        Assert.False(game._deathUI.gameObject.activeSelf);
        // In the wagon the timer stays frozen and the wagon image is shown, checked over 5 frames.
        P._inWagon = true;
        float time = game._time;
        Engine.Run(5);
        Assert.True(game._wagonImage.enabled);
        Assert.Equal(time, game._time);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L2_Run()
    {
        Play();
        // D and RightArrow both move right, and LeftArrow turns the player to face left.
        Hold(KeyCode.D, () => Pos.x > 3);
        Assert.True(P._facingRight);
        Hold(KeyCode.LeftArrow, () => Pos.x < 1);
        Assert.False(P._facingRight);
        // After a jump, holding right moves the player past x 2 while still airborne, yet facing
        // stays left.
        Press(KeyCode.Space);
        Hold(KeyCode.RightArrow, () => Pos.x > 2);
        Assert.True(Pos.y > 1.5f && !P._facingRight);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L3_Jump()
    {
        Play();
        Press(KeyCode.Space);
        Engine.RunSeconds(0.2f);
        Assert.True(Pos.y > 2);
        Engine.RunSeconds(1.5f);
        // The player comes back to rest at y 0.75, compared to one decimal place.
        Assert.Equal(0.75f, Pos.y, 1);
        // The gamepad's Action1 control also makes the player jump.
        InputManager.ActiveDevice.SetControl(InputControlType.Action1, true);
        Engine.RunSeconds(0.2f);
        InputManager.ActiveDevice.SetControl(InputControlType.Action1, false);
        Assert.True(Pos.y > 2);
        Engine.RunSeconds(1.5f);
        var touch = Object.FindObjectOfType<SpecificTouchControl>().touchManager;
        // A tap at 25% of the screen width never jumps, a tap at 75% jumps only when touch
        // controls are enabled.
        foreach (var (x, enabled, jumps) in new[] { (0.25f, true, false), (0.75f, false, false), (0.75f, true, true) })
        {
            touch.controlsEnabled = enabled;
            Input.mousePosition = new Vector3(Screen.width * x, 100, 0);
            Press(KeyCode.Mouse0);
            Engine.RunSeconds(0.2f);
            Assert.Equal(jumps, Pos.y > 2);
            Engine.RunSeconds(1.5f);
        }
        Hold(KeyCode.A, () => Pos.x < -6.5f);
        // Standing on the ground next to the left wall, reached past x -6.5, does not count as
        // wall sliding.
        Assert.False(P._wallSliding); // on the ground beside the wall
        // Jumping while holding toward the wall leaves the player sliding on it above y 1.5.
        Input.SetKey(KeyCode.A, true);
        Press(KeyCode.Space);
        Engine.RunSeconds(0.2f);
        Input.SetKey(KeyCode.A, false);
        Assert.True(P._wallSliding && Pos.y > 1.5f);
        Press(KeyCode.Space);
        // A jump from a wall slide pushes up and away from the left wall, starts the wall-jump
        // input lock and ends the slide.
        Assert.True(P._wallJumpInputLock > 0 && P._rb.velocity.x > 0 && P._rb.velocity.y > 0 && !P._wallSliding);
        Engine.RunSeconds(3);
        // Dropping from y 80 should trigger a super fall; landing clears it, starts the landing
        // input lock and leaves the player below y 1.
        P.transform.position = new Vector3(0, 80, 0);
        Until(() => P._superFall);
        Assert.True(P._superFall);
        Until(() => !P._superFall);
        Assert.True(P._superLandingInputLock > 0 && Pos.y < 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L5_Checkpoint()
    {
        var game = Play();
        var layer = game._musicSources[1];
        Hold(KeyCode.RightArrow, () => Pos.x > 11);
        // Passing x 11 sets checkpoint 1 with its respawn point at (10, 0.75, 0).
        Assert.Equal(1, game._checkpointID);
        Assert.True(game._respawnPosition == new Vector3(10, 0.75f, 0));
        // Within a second of the checkpoint, the second music source is playing at volume 1.
        Engine.RunSeconds(1);
        Assert.True(layer.isPlaying);
        Assert.Equal(1, layer.volume, 2);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L6_DeathAndRespawn()
    {
        WallGroup walls = null; Piano piano = null; AudioSpecific specific = null;
        Kit.Fresh(); Scenes.Register();
        // Scene 1 is rebuilt as Level(0) plus a moving wall, a two-key piano and an audio source
        // that restarts on death; the lambda captures them for the later checks.
        SceneManager.AddScene(1, "TUTORIAL", () =>
        {
            Scenes.Level(0);
            walls = new GameObject("Walls").AddComponent<WallGroup>();
            var wall = new GameObject("Wall").AddComponent<TweenMovement>();
            wall.transform.SetParent(walls.transform);
            wall._target = new GameObject("Target").transform;
            wall._target.position = new Vector3(0, 9, 0);
            // The wall tweens toward y 9 over 2 seconds.
            wall._time = 2; walls._resetID = 1;
            walls.Fill();
            var key = Engine.Prefab("Key");
            key.AddComponent<LineRenderer>(); key.AddComponent<BoxCollider2D>();
            piano = new GameObject("Piano").AddComponent<Piano>();
            piano._pianoKey = key; piano._keyCount = 2;
            piano._audiopeer = Object.FindObjectOfType<AudioPeer>();
            specific = new GameObject("Specific").AddComponent<AudioSpecific>();
            specific.GetComponent<AudioSource>().clip = Scenes.BeatClip("Specific");
            specific._restartOnDeath = true;
            var player = Object.FindObjectOfType<CharacterController>();
            // Both resets listen on the player's OnDeath, so one death resets the walls and the
            // piano together.
            player.OnDeath.AddListener(walls.Reset);
            player.OnDeath.AddListener(piano.Reset);
        });
        SceneManager.LoadScene(1); Engine.RunSeconds(2.2f);
        var game = GameManager._instance;
        var music = game._musicSources[0];
        walls.StartMovement();
        piano.OnAboveSampleValueReached();
        specific._activated = true;
        // Running right until the first death; one more frame then lets the respawn land near the
        // checkpoint at x 10.
        Hold(KeyCode.RightArrow, () => game._deathCount > 0);
        Engine.Frame();
        Assert.InRange(Pos.x, 9.5f, 10.5f);
        Assert.Equal("x 1", game._deathUI.text);
        // Respawning restarts the main music from the beginning, puts the wall back near its
        // start, re-enables every piano key's collider and resets the key index.
        Assert.True(music.isPlaying && music.time < 0.1f);
        Assert.InRange(walls._walls[0].transform.position.y, 0, 0.5f);
        Assert.True(piano._keys.All(k => k.GetComponent<Collider2D>().enabled) && piano._keyIndex == 0);
        Assert.False(specific._activated);
        GameHandler._instance._playerData.hardcoreMode = true;
        // In hardcore mode a death destroys this GameManager; the new one starts with no deaths
        // and the player back at x 0.
        Hold(KeyCode.RightArrow, () => !game);
        Assert.Equal(0, GameManager._instance._deathCount);
        Assert.Equal(0, Pos.x, 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L7_Collectible()
    {
        var game = Play(2);
        // Clearing achievement 5 first means the later check proves this pickup unlocked it.
        GameHandler._instance.ClearSteamAchievement(5);
        var collectible = Object.FindObjectOfType<Collectible>();
        var layer = game._musicSources[1];
        collectible._toEnable.Add(layer);
        // The player is placed at x 19, just left of the collectible, so holding right picks it
        // up.
        P.transform.position = new Vector3(19, 0.75f, 0);
        Hold(KeyCode.RightArrow, () => !collectible.gameObject.activeSelf);
        // Picking it up silences the collectible's source, raises the count to 1, plays the bonus
        // sound and starts the added music layer.
        Assert.Equal(0, collectible._source.volume);
        Assert.Equal(1, game._collectibleCount);
        Assert.True(AudioManager.instance.GetComponentsInChildren<AudioSource>().First(s => s.name == "SFX Bonus").isPlaying);
        Assert.True(layer.isPlaying);
        Assert.True(Achieved(5));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L10_PauseRestartMenu()
    {
        var game = Play();
        var music = game._musicSources[0];
        Press(KeyCode.Escape);
        float time = game._time;
        Engine.RunSeconds(0.5f);
        // Escape pauses: timeScale is 0, the timer does not move over half a second and the music
        // stops.
        Assert.True(Time.timeScale == 0 && game._time == time && !music.isPlaying);
        // Pausing shows the pause menu, the death count, the timer and the pointer trail, and
        // selects Continue.
        Assert.True(game._pauseUI.activeSelf && game._deathUI.gameObject.activeSelf && game._timeUI.transform.parent.gameObject.activeSelf);
        Assert.True(Pointer._instance._trail.gameObject.activeSelf);
        Assert.Same(game._continue.gameObject, EventSystem.current.currentSelectedGameObject);
        Press(KeyCode.Escape);
        // A second Escape undoes the pause: the music and the timer run again and those overlays
        // hide.
        Assert.True(Time.timeScale == 1 && music.isPlaying && game._time > time);
        Assert.False(game._pauseUI.activeSelf || game._deathUI.gameObject.activeSelf || Pointer._instance._trail.gameObject.activeSelf);
        // R reloads the level at once: the old manager is destroyed and a new one exists in build
        // index 1.
        Press(KeyCode.R);
        Assert.True(!game && GameManager._instance && SceneManager.GetActiveScene().buildIndex == 1);
        // Waiting out the intro before pausing again, then the Menu button restores timeScale to 1
        // and opens the Menu scene.
        Engine.RunSeconds(2.2f);
        Press(KeyCode.Escape);
        Click("Menu");
        Engine.Frame();
        Assert.True(Time.timeScale == 1 && SceneManager.GetActiveScene().name == "Menu");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void L11_LevelEnd()
    {
        // Each case replays scene 2, whose name the Replay case shows is "LEVEL 1", then clicks a
        // different recap button.
        foreach (var (button, scene) in new[] { ("Next", "LEVEL 2"), ("Replay", "LEVEL 1"), ("To Menu", "Menu") })
        {
            var game = Play(2);
            GameHandler._instance.ClearSteamAchievements();
            // The player is placed at x 37, near the level's end, so holding right finishes it.
            P.transform.position = new Vector3(37, 0.75f, 0);
            Hold(KeyCode.RightArrow, () => !game._inGame);
            var recap = game._recap;
            // When the level ends the player is locked and the recap opens with its content still
            // hidden.
            Assert.True(P._locked && recap.gameObject.activeSelf && !recap._content.activeSelf);
            if (button == "Next")
            {
                Assert.Equal("LEVEL 1 COMPLETE", recap._levelName.text);
                Assert.Equal("0/1", recap._collectibles.text);
                Assert.Equal(game._time.ToTimerString(), recap._time.text);
                Assert.Equal("x 0", recap._deaths.text);
                // A clean run with no collectible and no deaths is expected to score 4000, and
                // completion, best score and best time must already be in the save file.
                Assert.Equal("4000", recap._score.text);
                var saved = JsonUtility.FromJson<GameHandler.PlayerData>(File.ReadAllText(SaveFile));
                Assert.True(saved.levelCompletion[1] && saved.levelBestScore[1] == 4000 && saved.levelBestTime[1] == game._time);
                Assert.True(Achieved(1) && Achieved(6) && Achieved(7) && !Achieved(9));
            }
            // After 4 seconds the recap content appears and its first button is selected.
            Engine.RunSeconds(4);
            Assert.True(recap._content.activeSelf);
            Assert.Same(recap._firstButton, EventSystem.current.currentSelectedGameObject);
            Click(button);
            Engine.RunSeconds(0.3f);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void G1_PlayerData()
    {
        Kit.Fresh(); Scenes.Register(); SceneManager.LoadScene(0); Engine.Frame();
        var handler = GameHandler._instance;
        // Loading the menu with no save present creates the save file.
        Assert.True(File.Exists(SaveFile));
        var trigger = Kit.Add<EventOnTrigger>("Save Zone");
        handler._playerData.showDeath = true;
        trigger.TriggerSave();
        Assert.True(JsonUtility.FromJson<GameHandler.PlayerData>(File.ReadAllText(SaveFile)).showDeath);
        var data = JsonUtility.FromJson<GameHandler.PlayerData>(File.ReadAllText(SaveFile));
        // Editing the file directly and then loading proves that TriggerLoad reads from disk.
        data.sfxVolume = 0.5f;
        File.WriteAllText(SaveFile, JsonUtility.ToJson(data));
        trigger.TriggerLoad();
        Assert.Equal(0.5f, handler._playerData.sfxVolume);
        handler._playerData.hardcoreMode = true;
        // The handler survives a scene load as the same single instance, and keeps flags that were
        // set only in memory.
        SceneManager.LoadScene(1); Engine.Frame();
        Assert.Same(handler, GameHandler._instance);
        Assert.Single(Object.FindObjectsOfType<GameHandler>());
        Assert.True(handler._playerData.hardcoreMode && handler._playerData.showDeath);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void G2_Achievements()
    {
        Kit.Fresh(); Scenes.Register(); SceneManager.LoadScene(0); Engine.Frame();
        var handler = GameHandler._instance;
        handler.ClearSteamAchievements();
        // UnlockTest unlocks achievement 0; clearing 9 leaves 0 alone, while clearing all removes
        // 0 as well.
        handler.UnlockTest();
        handler.UnlockSteamAchievement(9);
        Assert.True(Achieved(0) && Achieved(9));
        handler.ClearSteamAchievement(9);
        Assert.True(Achieved(0) && !Achieved(9));
        handler.ClearSteamAchievements();
        Assert.False(Achieved(0));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void G3_Language()
    {
        // With Steam set to French the menu shows French, and switching to Español relabels it at
        // once and stores 2 as the language.
        Kit.Fresh(); SteamManager.Language = "french"; Scenes.Register(); SceneManager.LoadScene(0); Engine.Frame();
        var play = Find<Text>("Play Label");
        Assert.Equal("JOUER", play.text);
        Translation.SetCurrentLanguage(AvailableLanguage.Español);
        Assert.Equal("JUGAR", play.text);
        Assert.Equal(2, GameHandler._instance._playerData.language);
        // Looking up a dotted path returns the very instance held in the matching field.
        Assert.Same(Translation.Settings.JUMP, Translation.GetTranslationFromPath("Translation.Settings.JUMP"));
        Assert.Empty(Engine.Errors);
    }

    // Rules

    [Fact]
    public void Score_BonusesAndClamps()
    {
        Kit.Scene(() => Scenes.Level(1));
        var game = GameManager._instance;
        int Score(int collectibles, int deaths, float time)
        {
            game._collectibleCount = collectibles; game._deathCount = deaths; game._time = time;
            game.EndLevel();
            return int.Parse(game._recap._score.text);
        }
        // The first case adds up to 4990, and 12 deaths in the second case add nothing to 2000 -
        // 100; 2500 seconds gives 0, so the score does not go below zero here.
        Assert.Equal(1000 + 1000 + 500 + 2000 - 10 + 500, Score(1, 0, 10));
        Assert.Equal(2000 - 100, Score(0, 12, 100));
        Assert.Equal(0, Score(0, 10, 2500));
        var data = GameHandler._instance._playerData;
        // Across the three EndLevel calls the record keeps the best of each, 4990, 0 deaths, 10
        // seconds and 1 collectible, so the worse later runs do not overwrite it.
        Assert.True(data.levelBestScore[1] == 4990 && data.levelLowestDeaths[1] == 0 && data.levelBestTime[1] == 10 && data.levelCollectibles[1] == 1);
        game._deathCount = 999;
        // Deaths are capped at 999.
        game.IncreaseDeathCount();
        Assert.Equal(999, game._deathCount);
    }

    [Fact]
    public void Checkpoint_HardcoreAndOrder()
    {
        // Standing on checkpoint 1 at x 10 for three frames: in hardcore mode the id stays 0, a
        // player already at 2 stays at 2, and the respawn x stays 0 in both cases.
        foreach (var (hardcore, reached) in new[] { (true, 0), (false, 2) })
        {
            Kit.Scene(() => Scenes.Level(1));
            var game = GameManager._instance;
            GameHandler._instance._playerData.hardcoreMode = hardcore;
            game._checkpointID = reached;
            P.transform.position = new Vector3(10, 0.75f, 0);
            Engine.Run(3);
            Assert.Equal(reached, game._checkpointID);
            Assert.Equal(0, game._respawnPosition.x);
        }
    }

    [Fact]
    public void Translation_LanguageOrder()
    {
        // The scene holds only a GameHandler with a new mixer and no SteamManager.
        Kit.Scene(() => Kit.Add<GameHandler>("GameHandler")._mixer = new AudioMixer());
        var data = GameHandler._instance._playerData;
        Application.systemLanguage = SystemLanguage.Russian;
        // Without a SteamManager the language comes from the system language.
        Assert.Equal((int)AvailableLanguage.Pусский, Translation.LanguageID);
        // currentLanguage is set back to None between reads, and the last check shows that a read
        // stores its result there.
        Translation.currentLanguage = AvailableLanguage.None;
        Kit.Add<SteamManager>("SteamManager");
        SteamManager.Language = "latam";
        // Once a SteamManager exists its "latam" value gives Español over the system language, and
        // reading the language does not write it into the player data.
        Assert.Equal((int)AvailableLanguage.Español, Translation.LanguageID);
        Assert.Equal(-1, data.language);
        Translation.currentLanguage = AvailableLanguage.None;
        // A language stored in the player data takes precedence over Steam.
        data.language = (int)AvailableLanguage.Pусский;
        Assert.Equal((int)AvailableLanguage.Pусский, Translation.LanguageID);
        Assert.Equal(AvailableLanguage.Pусский, Translation.currentLanguage);
    }

    [Fact]
    public void TranslationPath_Paths()
    {
        // An empty path and a path with an unknown first part both return null.
        Assert.Null(Translation.GetTranslationFromPath(""));
        Assert.Null(Translation.GetTranslationFromPath("Nowhere.Menu.PLAY"));
    }

    [Fact]
    public void SaveFile_CreatedWhenMissingOrEmpty()
    {
        Kit.Fresh();
        // Adding a GameHandler to an empty folder writes a default save with four levels, volumes
        // at 1, no language and empty bindings.
        var handler = Kit.Add<GameHandler>("GameHandler");
        var data = JsonUtility.FromJson<GameHandler.PlayerData>(File.ReadAllText(SaveFile));
        Assert.True(data.levelBestScore.Length == 4 && data.generalVolume == 1 && data.sfxVolume == 1 && !data.hardcoreMode && data.language == -1 && data.bindings == "");
        // The file holds an empty levelCompletion array, musicVolume 0.2 and showTimer true; after
        // Load the arrays have four entries, musicVolume is 1 and showTimer is false.
        File.WriteAllText(SaveFile, "{\"levelCompletion\":[],\"musicVolume\":0.2,\"showTimer\":true}");
        handler.Load();
        data = handler._playerData;
        Assert.True(data.levelCompletion.Length == 4 && data.levelBestTime.Length == 4 && data.musicVolume == 1 && !data.showTimer);
    }
}
