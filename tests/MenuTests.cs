/*
 * Drives the menu scene end to end by pressing buttons by object name, then checking positions,
 * the current selection, HUD text, scene changes and the save file after a fixed number of frames.
 * Every test starts with Menu, which calls Kit.Fresh, registers the scenes and loads scene 0.
 * Click calls a button's onClick handlers directly and then runs 30 frames, so each check after it
 * sees the state once tweened moves have had that long. Player data in GameHandler, the save file
 * on disk, the InControl active device and the EventSystem selection are all reached through
 * static members. Every test ends by requiring that the engine recorded no errors.
 */
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Kit;

// The menu scene as the example builds it, driven as the example's Program does.
public class MenuTests
{
    /// <summary>
    /// The resting scale that hover and click animations are expected to return to.
    /// </summary>
    static readonly Vector3 One = new Vector3(1, 1, 1);

    /// <summary>
    /// Kit.Fresh runs first, and the scenes are registered before index 0 is loaded; the ten frames
    /// let the menu run its first frames before any test reads it.
    /// </summary>
    static void Menu()
    {
        Kit.Fresh();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Run(10);
    }

    static Vector3 At(string name) => Find<Transform>(name).position;
    /// <summary>
    /// onClick is invoked directly, so no pointer or navigation input is involved. The 30 frames
    /// are longer than any 15- or 20-frame wait used elsewhere, so checks made after Click see
    /// positions at rest.
    /// </summary>
    static void Click(string name) { Find<Button>(name).onClick.Invoke(); Engine.Run(30); }
    /// <summary>
    /// Reads the name of the selected object, so it assumes that something is selected.
    /// </summary>
    static string Selected => EventSystem.current.currentSelectedGameObject.name;
    static string Text(string name) => Find<Text>(name).text;
    static GameHandler.PlayerData Data => GameHandler._instance._playerData;
    /// <summary>
    /// Reads the file again on every access, so a check sees only what was last written to disk,
    /// not unsaved in-memory data.
    /// </summary>
    static string SaveFile => File.ReadAllText(Application.persistentDataPath + "/saveFile.json");

    [Fact]
    public void M1_StartButtonOpensAndClosesMainMenu()
    {
        Menu();
        // Before Neon is clicked, the main menu sits 20 units below the origin.
        Assert.Equal(new Vector3(0, -20, 0), At("Main Menu"));
        // Neon works as a toggle. The first click brings the main menu to the origin, lifts Neon
        // to y 3.5, selects Play and activates it; the second click reverses each of these.
        Click("Neon");
        Assert.Equal(Vector3.zero, At("Main Menu"));
        Assert.Equal(new Vector3(0, 3.5f, 0), At("Neon"));
        Assert.Equal("Play", Selected);
        Assert.True(OnPointer._neon._activated);
        Click("Neon");
        Assert.Equal(new Vector3(0, -20, 0), At("Main Menu"));
        Assert.Equal(Vector3.zero, At("Neon"));
        Assert.Equal("Neon", Selected);
        Assert.False(OnPointer._neon._activated);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M2_LevelSelectionShowsRecordsMovesAndLoadsLevel()
    {
        Menu();
        // The records are written before Play is clicked, and the rows show them afterwards, so
        // the rows read the player data when they open or later.
        Data.levelCompletion[1] = true;
        Data.levelBestTime[1] = 83.25f;
        Data.levelLowestDeaths[1] = 3;
        Data.levelCollectibles[1] = 1;
        Data.levelBestScore[1] = 4200;
        Click("Neon");
        Click("Play");
        Assert.Equal(Vector3.zero, At("Level Selection"));
        Assert.Equal("TUTORIAL", Selected);
        var levels = LevelContainer._instance._levels;
        Assert.False(levels[0]._completed.activeSelf);
        // Level 0 has no record, so its time shows "-" and its count shows 0 of its 1 collectible.
        Assert.Equal("-", Text("Best Time 0"));
        Assert.Equal("0/1", Text("Collectibles 0"));
        Assert.True(levels[1]._completed.activeSelf);
        // 83.25 s is 1 minute and 23 s, with the .25 fraction wrapped in a size-20 tag.
        Assert.Equal("1:23<size=20>.25</size>", Text("Best Time 1"));
        Assert.Equal("x 3", Text("Lowest Deaths 1"));
        Assert.Equal("1/1", Text("Collectibles 1"));
        Assert.Equal("4200", Text("Best Score 1"));

        Click("Down");
        Assert.Equal("LEVEL 1", Selected);
        // Moving down shifts the list so that the selected row sits at the container's position.
        Assert.Equal(At("Level Selection"), At("Level 1"));
        // From LEVEL 1, the first Up reaches TUTORIAL and the second has nowhere to go, so the top
        // of the list does not wrap.
        Click("Up");
        Click("Up");
        Assert.Equal("TUTORIAL", Selected);
        // Three Downs from TUTORIAL would reach LEVEL 3. The two extra presses leave the selection
        // on it, so the list also stops at the bottom.
        for (int i = 0; i < 5; i++) Click("Down");
        Assert.Equal("LEVEL 3", Selected);

        // Clicking a row loads the scene that has the row's name, and that scene contains a
        // GameManager.
        Click("LEVEL 2");
        Assert.Equal("LEVEL 2", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M3_SettingsVolumeScreenAndHud()
    {
        Menu();
        Click("Neon");
        Click("Settings");
        Assert.Equal(Vector3.zero, At("Settings Panel"));
        Assert.Equal("General", Selected);
        var mixer = GameHandler._instance._mixer;
        // Both sliders are set in code and one frame runs before the mixer is read back.
        Find<Slider>("MusicVolume").value = 0.5f;
        Find<Slider>("General").value = 0;
        Engine.Frame();
        Assert.True(mixer.GetFloat("MusicVolume", out float music));
        // 20·log10(0.5) = -6.0206, so a slider value of 0.5 reaches the mixer as decibels. Zero
        // reads as -80, not negative infinity.
        Assert.Equal(-6.0206f, music, 3);
        Assert.True(mixer.GetFloat("General", out float general));
        Assert.Equal(-80f, general);
        Assert.Equal(0.5f, Data.musicVolume);
        Assert.Equal(0f, Data.generalVolume);

        Assert.True(Find<Toggle>("Full Screen").isOn);
        // Fullscreen changes as soon as the toggle changes, without Apply.
        Find<Toggle>("Full Screen").isOn = false;
        Assert.False(Screen.fullScreen);
        // One step left from the starting entry picks 1600 x 900. Apply sets that resolution,
        // keeps the windowed state and stays in the Menu scene.
        Click("Resolution Left");
        Click("Apply Resolution");
        Assert.Equal(1600, Screen.currentResolution.width);
        Assert.Equal(900, Screen.currentResolution.height);
        Assert.False(Screen.fullScreen);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.False(Find<Toggle>("Full Screen").isOn);

        Click("Neon");
        Click("Settings");
        Find<Toggle>("Show Timer").isOn = true;
        // Each toggle sets only its own flag; the tuple is in the order timer, deaths,
        // collectibles.
        Assert.Equal((true, false, false), (Data.showTimer, Data.showDeath, Data.showCollectibles));
        Find<Toggle>("Show Deaths").isOn = true;
        Assert.Equal((true, true, false), (Data.showTimer, Data.showDeath, Data.showCollectibles));
        Find<Toggle>("Show Collectibles").isOn = true;
        // The save file holds all three flags right after the last toggle, with no separate save
        // step.
        Assert.Contains("\"showTimer\":true,\"showDeath\":true,\"showCollectibles\":true", SaveFile);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M3_SettingsRebindAndLanguage()
    {
        Menu();
        Click("Neon");
        Click("Settings");
        var jump = InputsManager._instance._Actions.Jump;
        Assert.Equal("Space", Text("Key Jump"));
        // While the action listens for a key, the rebind button turns white; once a key is taken,
        // it turns black again.
        Click("Rebind Jump");
        Assert.True(jump.IsListeningForBinding);
        Assert.Equal(Color.white, Find<Image>("Rebind Jump").color);
        Press(KeyCode.K);
        Assert.False(jump.IsListeningForBinding);
        Assert.Equal(Color.black, Find<Image>("Rebind Jump").color);
        // The pressed key is stored at binding index 1, and the list holds six bindings
        // afterwards.
        Assert.Equal("K", jump.Bindings[1].Name);
        Assert.Equal(6, jump.Bindings.Count);
        Assert.Equal("K", Text("Key Jump"));
        Assert.Contains("Jump=D:Action1,K:K,", SaveFile);

        Assert.Equal("PLAY", Text("Play Label"));
        // Stepping the language carousel alone leaves the labels unchanged; only Apply switches
        // the language. One step right lands on Français, which is saved as language 1.
        Click("Language Right");
        Assert.Equal("PLAY", Text("Play Label"));
        Click("Apply Language");
        Assert.Equal(AvailableLanguage.Français, Translation.currentLanguage);
        Assert.Equal("JOUER", Text("Play Label"));
        Assert.Equal("◄ RETOUR", Text("Back Label"));
        Assert.Equal("RÉGLAGES", Text("Settings Label"));
        Assert.Contains("\"language\":1", SaveFile);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M4_CreditsOpenOneEntryAtATime()
    {
        Menu();
        Click("Neon");
        Click("Credits");
        Assert.Equal(Vector3.zero, At("Credits Panel"));
        Assert.True(Find<Transform>("Credits Content").gameObject.activeSelf);
        Assert.Equal("Programming", Selected);
        Vector3 start = At("Programming");
        Click("Programming");
        // Opening an entry moves it to its "Open" marker. Opening a second entry sends the first
        // back to its start position.
        Assert.Equal(At("Programming Open"), At("Programming"));
        Click("Music");
        Assert.Equal(At("Music Open"), At("Music"));
        Assert.Equal(start, At("Programming"));
        var credits = CreditsContainer._instance._credits;
        // Of the three credits, only the second (Music) has its first toggled object active.
        Assert.Equal(new[] { false, true, false }, credits.Select(c => c._toActive[0].activeSelf));
        Click("Back");
        Assert.Equal(Vector3.zero, At("Main Menu"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M5_BackButtonAndCancelReturnToMainMenuAndSave()
    {
        Menu();
        Click("Neon");
        Click("Settings");
        // While Settings is shown, Back sits at (-7, -4). Leaving Settings sends it to 20 units
        // below the origin.
        Assert.Equal(new Vector3(-7, -4, 0), At("Back"));
        Find<Slider>("SFXVolume").value = 0.25f;
        // Action2 is held for a single frame and then released, which acts as cancel; the 30
        // frames after that let the panels move.
        InputManager.ActiveDevice.SetControl(InputControlType.Action2, true);
        Engine.Frame();
        InputManager.ActiveDevice.SetControl(InputControlType.Action2, false);
        Engine.Run(30);
        Assert.Equal(Vector3.zero, At("Main Menu"));
        // Settings leaves to the left at x -20, while Level Selection leaves to the right at x 20.
        Assert.Equal(new Vector3(-20, 0, 0), At("Settings Panel"));
        Assert.Equal(new Vector3(0, -20, 0), At("Back"));
        Assert.Equal("Play", Selected);
        // Cancelling out of Settings still writes the 0.25 slider value to the save file.
        Assert.Contains("\"sfxVolume\":0.25", SaveFile);

        Click("Play");
        Assert.Equal(Vector3.zero, At("Level Selection"));
        Click("Back");
        Assert.Equal(Vector3.zero, At("Main Menu"));
        Assert.Equal(new Vector3(20, 0, 0), At("Level Selection"));
        Assert.Equal("Play", Selected);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M6_QuitEndsTheApplication()
    {
        Menu();
        Click("Neon");
        Click("Quit");
        Assert.True(Engine.QuitRequested);
        // Besides the quit request, Neon is moved to y 20.
        Assert.Equal(new Vector3(0, 20, 0), At("Neon"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M7_ButtonFeedbackOnClickAndSelection()
    {
        Menu();
        Click("Neon");
        Click("Settings");
        // Clicking a button plays the UI Click source.
        Assert.True(Find<AudioSource>("UI Click").isPlaying);
        // The selected button grows to 1.2 within 15 frames, and the one that lost selection
        // returns to One.
        EventSystem.current.SetSelectedGameObject(Find<Button>("Language Left").gameObject);
        Engine.Run(15);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1), Find<Transform>("Language Left").localScale);
        EventSystem.current.SetSelectedGameObject(Find<Button>("Language Right").gameObject);
        Engine.Run(15);
        Assert.Equal(One, Find<Transform>("Language Left").localScale);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1), Find<Transform>("Language Right").localScale);
        Assert.True(Find<OnPointer>("Language Right").isSelected);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M7_ScaleHandlersAndFX()
    {
        Menu();
        // This button is built outside the scene and its listeners are added by hand, so each
        // OnPointer handler is checked on its own. One frame runs before the first event is sent.
        var button = new GameObject("Extra").AddComponent<Button>();
        var op = button.gameObject.AddComponent<OnPointer>();
        op._scaleOnEnter = new Vector3(1.5f, 1.5f, 1);
        op._scaleOnClick = new Vector3(0.5f, 0.5f, 1);
        op._particleSystems = new[] { button.gameObject.AddComponent<ParticleSystem>() };
        op._particleCounts = new[] { 4 };
        op.OnPointerEnterActions.AddListener(op.ScaleOnEnter);
        op.OnPointerEnterActions.AddListener(op.EmitFX);
        op.OnPointerExitActions.AddListener(op.ScaleOnExit);
        button.onClick.AddListener(op.ScaleOnClick);
        Engine.Frame();
        // The null event data is enough for these handlers.
        op.OnPointerEnter(null);
        Engine.Run(15);
        Assert.Equal(op._scaleOnEnter, op.transform.localScale);
        // EmitFX emits _particleCounts[0], which is 4, from _particleSystems[0].
        Assert.Equal(4, op._particleSystems[0].emittedCount);
        op.OnPointerExit(null);
        Engine.Run(15);
        Assert.Equal(One, op.transform.localScale);
        // A click dips the scale to _scaleOnClick within 10 frames, and the scale is back at One
        // 10 frames later.
        button.onClick.Invoke();
        Engine.Run(10);
        Assert.Equal(op._scaleOnClick, op.transform.localScale);
        Engine.Run(10);
        Assert.Equal(One, op.transform.localScale);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void M7_ActivatedNeonPulsesOnTheBeat()
    {
        Menu();
        var neon = Find<Transform>("Neon");
        // Peak returns the largest x scale seen over 50 frames. Before Neon is activated, that
        // largest scale stays 1.
        float Peak() { float max = 0; for (int i = 0; i < 50; i++) { Engine.Frame(); max = Mathf.Max(max, neon.localScale.x); } return max; }
        Assert.Equal(1f, Peak());
        Click("Neon");
        // 9 starts above any expected scale, so the first frame sets the minimum. Once Neon is
        // active, its scale swings between 1.2 and 1.4.
        float low = 9;
        for (int i = 0; i < 50; i++) { Engine.Frame(); low = Mathf.Min(low, neon.localScale.x); }
        Assert.Equal(1.2f, low, 3);
        Assert.Equal(1.4f, Peak(), 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void G4_PointerFollowsMouseAndClicks()
    {
        Menu();
        var pointer = Pointer._instance;
        // With this setup, mouse position (1500, 810) maps to world position (5, 2.5), and the
        // system cursor is hidden.
        Input.mousePosition = new Vector3(1500, 810, 0);
        Engine.Frame();
        Assert.Equal(new Vector3(5, 2.5f, 0), pointer.transform.position);
        Assert.False(Cursor.visible);
        Press(KeyCode.Mouse0);
        Assert.Equal(1, pointer._clickFX.emittedCount);

        // While disabled, clicks emit nothing, the trail is inactive, pointer emission is off and
        // the sprite's alpha is 0; the 15 frames give the change time to complete.
        pointer.Disable();
        Engine.Run(15);
        Press(KeyCode.Mouse0);
        Assert.Equal(1, pointer._clickFX.emittedCount);
        Assert.False(pointer._trail.gameObject.activeSelf);
        Assert.False(pointer._pointer.emission.enabled);
        Assert.Equal(0f, pointer._cursorSprite.color.a);

        pointer.Enable();
        Engine.Run(15);
        Press(KeyCode.Mouse0);
        // The count reaches 2, not 3, because the click made while disabled emitted nothing.
        Assert.Equal(2, pointer._clickFX.emittedCount);
        Assert.True(pointer._trail.gameObject.activeSelf);
        Assert.True(pointer._trail.emission.enabled);
        Assert.Equal(1f, pointer._cursorSprite.color.a);
        Assert.Empty(Engine.Errors);
    }

    // Rules: both carousels wrap at each end.
    [Fact]
    public void CarouselsWrapAtBothEnds()
    {
        Menu();
        Click("Neon");
        Click("Settings");
        Click("Resolution Right");
        Assert.Equal(Vector3.zero, Find<Transform>("1280 x 720 60Hz").localPosition);
        Assert.Equal(At("Res Left Pos"), At("1920 x 1080 60Hz"));
        Click("Resolution Left");
        Assert.Equal(Vector3.zero, Find<Transform>("1920 x 1080 60Hz").localPosition);
        Assert.Equal(At("Res Right Pos"), At("1280 x 720 60Hz"));
        Click("Language Left");
        Assert.Equal(Vector3.zero, Find<Transform>("Pусский").localPosition);
        Click("Apply Language");
        Assert.Equal("ИГРАТЬ", Text("Play Label"));
        Click("Language Right");
        Assert.Equal(At("Language Left Pos"), At("Pусский"));
        Assert.Empty(Engine.Errors);
    }

    // Rule: Escape while listening cancels the rebind and keeps the binding.
    [Fact]
    public void EscapeCancelsRebind()
    {
        Menu();
        Click("Neon");
        Click("Settings");
        var left = InputsManager._instance._Actions.Left;
        Click("Rebind Left");
        Press(KeyCode.Escape);
        Assert.False(left.IsListeningForBinding);
        Assert.Equal("A", left.Bindings[1].Name);
        Assert.Equal("A", Text("Key Left"));
        Assert.Equal(Color.black, Find<Image>("Rebind Left").color);
        Assert.Equal(string.Empty, Data.bindings);
        Assert.Empty(Engine.Errors);
    }
}
