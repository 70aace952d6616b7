/*
 * Builds every scene of the build list in code. Register maps index 0 to Menu and indexes 1 to 4
 * to Level with level IDs 0 to 3. Each builder first calls Persistent and Common. It then creates
 * GameObjects through small helpers that name, parent and place each one, fills the game
 * components' serialized fields and hooks their events before the scene starts. Placeholder sound
 * comes from BeatClip, a generated beat.
 */
using System.Collections.Generic;
using Cinemachine;
using InControl;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The build list, each scene built in code from the game's classes with the fields and events a
// scene file would hold. Art is left out: effect prefabs are empty placeholders.
public static class Scenes
{
    /// <summary>
    /// The index in this array is the build index, and a level's scene name is Names[levelID + 1],
    /// so level 0 is TUTORIAL.
    /// </summary>
    public static readonly string[] Names = { "Menu", "TUTORIAL", "LEVEL 1", "LEVEL 2", "LEVEL 3" };

    public static void Register()
    {
        SceneManager.AddScene(0, Names[0], Menu);
        for (int i = 1; i < Names.Length; i++)
        {
            // A fresh copy per iteration is needed because the lambda runs only when the scene
            // loads. Capturing the shared loop variable i would give every level the final value
            // 5. With the copy, scene 2, LEVEL 1, builds Level(1).
            int levelID = i - 1;
            SceneManager.AddScene(i, Names[i], () => Level(levelID));
        }
    }

    public static LevelProperties Properties(int levelID)
    {
        // Every level gets the same targets: one collectible, ten deaths and sixty seconds. Only
        // the achievement ID differs, and it equals the level ID.
        return new LevelProperties { _collectiblesCount = 1, _maxDeath = 10, _wantedTime = 60, _steamAchievementID = levelID };
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // Passing false keeps local values, so x and y are always local to the parent, or world
        // coordinates when there is none. z is always 0.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
    {
        // Each component gets its own new GameObject, so no two helper calls share one.
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0, string path = null)
    {
        var label = Add<Text>(name, parent, x, y);
        label.text = text;
        // With a path, the label also gets a Translator holding that path with upper case on.
        // Without one, the given text is all the label receives here.
        if (path != null)
        {
            var translator = label.gameObject.AddComponent<Translator>();
            translator._path = path;
            translator._upperCase = true;
        }
        return label;
    }

    static ParticleSystem Particles(string name, Transform parent) { return Add<ParticleSystem>(name, parent); }

    // A beat: a 100 Hz tone at the start of every half second, silence between.
    public static AudioClip BeatClip(string name, float frequency = 100)
    {
        const int rate = 22050;
        // 22050 samples per second times four gives 88200 samples, a four-second mono clip.
        var data = new float[rate * 4];
        for (int i = 0; i < data.Length; i++)
        {
            // t is the time since the last half-second mark. rate/2 is 11025 samples, so sample
            // 11025 starts again at t = 0.
            float t = (i % (rate / 2)) / (float)rate;
            // For the first 0.15 s of each half second a sine plays, fading linearly from full to
            // zero. At t = 0.075 the amplitude factor is 0.5, and after 0.15 s the sample is 0.
            data[i] = t < 0.15f ? Mathf.Sin(2 * Mathf.PI * frequency * i / rate) * (1 - t / 0.15f) : 0;
        }
        var clip = AudioClip.Create(name, data.Length, 1, rate, false);
        clip.SetData(data, 0);
        return clip;
    }

    static AudioSource Source(string name, Transform parent, AudioClip clip, bool play, bool loop = true)
    {
        var source = Add<AudioSource>(name, parent);
        source.clip = clip;
        // With play true the clip starts as soon as the object awakes. loop defaults to true, as
        // the music sources need.
        source.playOnAwake = play;
        source.loop = loop;
        return source;
    }

    // What lives across scenes. A copy made by a later load removes itself in its Awake.
    static void Persistent()
    {
        var handler = Add<GameHandler>("GameHandler");
        handler._mixer = new AudioMixer();
        // One LevelProperties per level, in level-ID order, so _levelProperties[id] matches the
        // scene built by Level(id).
        for (int i = 0; i < Constants.LEVELCOUNT; i++) handler._levelProperties.Add(Properties(i));
        Add<InputsManager>("InputsManager");
        var audio = Add<AudioManager>("AudioManager");
        // The children's GameObject names are the keys AudioManager looks sounds up by, and UI
        // Hover and UI Click are the names Button passes to UISound. Each is a 400 Hz beat that
        // neither plays on awake nor loops.
        foreach (var sfx in new[] { "SFX WallJump", "SFX LeaveSwing", "SFX Death", "SFX Bonus", "SFX Bumper", "SFX Expulser", "SFX End", "UI Click", "UI Hover" })
            Source(sfx, audio.transform, BeatClip(sfx, 400), false, false);
        Add<SteamManager>("SteamManager");
        Add<SteamAchievements>("SteamAchievements");
    }

    static void Common()
    {
        // The MainCamera tag is what Camera.main finds, and Program.Show measures text positions
        // from this camera, which stands at the origin.
        Add<Camera>("Main Camera").tag = "MainCamera";
        // EventSystem.current, which the menus and Program use for selection, comes from this
        // object.
        Add<EventSystem>("EventSystem");
        var pointer = Add<Pointer>("Pointer");
        pointer._trail = Particles("Trail", pointer.transform);
        pointer._pointer = Particles("PointerFX", pointer.transform);
        pointer._clickFX = Particles("ClickFX", pointer.transform);
        pointer._cursorSprite = pointer.gameObject.AddComponent<SpriteRenderer>();
    }

    static OnPointer Button(string name, Transform parent, float x, float y, string text, string path, UnityAction<OnPointer> click, bool slide = false)
    {
        // The Button and its OnPointer share one object. The label child takes the text or
        // translation path, and one position child sits half a unit to the right.
        var button = Add<Button>(name, parent, x, y);
        var op = button.gameObject.AddComponent<OnPointer>();
        op._button = button;
        op._scaleOnEnter = new Vector3(1.2f, 1.2f, 1);
        op._scaleOnClick = new Vector3(0.8f, 0.8f, 1);
        op._specificScale = new Vector3(1.4f, 1.4f, 1);
        op._text = Label(name + " Label", button.transform, text, 0, 0, path);
        op._positions = new[] { Obj(name + " Pos", button.transform, 0.5f, 0).transform };
        // slide picks the moving enter and exit animations instead of the static ones. The hover
        // sound is a separate listener added after the animation.
        op.OnPointerEnterActions.AddListener(slide ? op.ButtonAnimationEnter : op.StaticButtonAnimationEnter);
        op.OnPointerEnterActions.AddListener(() => op.UISound("UI Hover"));
        op.OnPointerExitActions.AddListener(slide ? op.ButtonAnimationExit : op.StaticButtonAnimationExit);
        // The click sound plays before the callback, which receives this OnPointer. A null
        // callback leaves the button with no click listener at all, not even the sound.
        if (click != null) button.onClick.AddListener(() => { op.UISound("UI Click"); click(op); });
        return op;
    }

    static OnPointer Panel(string name, OnPointer.MenuType type, float x, float y)
    {
        // A panel is an OnPointer without a Button, placed at x, y. Its only position entry is an
        // unparented marker at the world origin.
        var panel = Add<OnPointer>(name, null, x, y);
        panel._menuType = type;
        panel._positions = new[] { Obj(name + " Shown", null, 0, 0).transform };
        return panel;
    }

    static Toggle Toggle(string name, Transform parent, float y, string path, UnityAction<bool> changed)
    {
        // The toggle stands at x 2 and its label at x -2 on the same row, both under parent.
        // changed receives the new isOn value.
        var toggle = Add<Toggle>(name, parent, 2, y);
        Label(name + " Label", parent, "", -2, y, path);
        toggle.onValueChanged.AddListener(changed);
        return toggle;
    }

    public static void Menu()
    {
        // Persistent must run first, because the volume sliders below look up the GameHandler it
        // creates.
        Persistent();
        Common();
        var music = Source("Menu Music", null, BeatClip("Menu Music"), true);
        var peer = music.gameObject.AddComponent<AudioPeer>();

        var neon = Button("Neon", null, 0, 0, "START", null, op => op.StartAnimation());
        neon._menuType = OnPointer.MenuType.Neon;
        neon._source = music;
        neon._audiopeer = peer;
        neon._wantedValue = 0.6f;
        // _positions[0] lifts the neon button to y 3.5, and _positions[1] sends it up to y 20, out
        // of view.
        neon._positions = new[] { Obj("Neon Up", null, 0, 3.5f).transform, Obj("Neon Out", null, 0, 20).transform };

        // Each panel starts 20 units off in its own direction: main menu below, level selection to
        // the right, settings to the left and credits above.
        var main = Panel("Main Menu", OnPointer.MenuType.MainMenu, 0, -20);
        // Main menu buttons carry no text, only a translation path, and use the sliding
        // animations.
        var play = Button("Play", main.transform, 0, 1.5f, "", "Translation.Menu.PLAY", op => op.PlayClickAnimation(), true);
        var settings = Button("Settings", main.transform, 0, 0.5f, "", "Translation.Menu.SETTINGS", op => op.Settings(), true);
        var credits = Button("Credits", main.transform, 0, -0.5f, "", "Translation.Menu.CREDITS", op => op.Credits(), true);
        var quit = Button("Quit", main.transform, 0, -1.5f, "", "Translation.Menu.QUIT", op => op.QuitAnimation(), true);
        main._buttons = new[] { play._button, settings._button, credits._button, quit._button };
        var selection = Panel("Level Selection", OnPointer.MenuType.LevelSelection, 20, 0);
        var container = Add<LevelContainer>("Levels", selection.transform);
        container._shownPosition = Vector3.zero;
        for (int i = 0; i < Constants.LEVELCOUNT; i++)
        {
            // Entries stack 2.5 units apart downward: level 0 at y 0, level 1 at -2.5 and level 2
            // at -5. LevelContainer shifts by the chosen entry's offset. Names[i + 1] requires
            // LEVELCOUNT to be at most four.
            var entry = Add<LevelUI>("Level " + i, container.transform, 0, -2.5f * i);
            entry._levelID = i;
            entry._sceneToLoad = Names[i + 1];
            // The button is named after the scene, such as LEVEL 1, which is the name a click
            // command must use. _level links the button back to its entry.
            var button = Button(Names[i + 1], entry.transform, 0, 0.5f, Names[i + 1], null, op => op.PlayLevel());
            button._level = entry;
            entry._button = button._button;
            // These five labels are the ones LevelUI.ShowRecords fills.
            entry._completed = Label("Completed " + i, entry.transform, "COMPLETED", 3, 0.5f).gameObject;
            entry._bestTime = Label("Best Time " + i, entry.transform, "", -3, -0.5f);
            entry._lowestDeaths = Label("Lowest Deaths " + i, entry.transform, "", -1, -0.5f);
            entry._collectibles = Label("Collectibles " + i, entry.transform, "", 1, -0.5f);
            entry._bestScore = Label("Best Score " + i, entry.transform, "", 3, -0.5f);
            container._levels.Add(entry);
        }
        Button("Up", selection.transform, 6, 2, "UP", null, op => op.ArrowUp());
        Button("Down", selection.transform, 6, -2, "DOWN", null, op => op.ArrowDown());

        var settingsPanel = Panel("Settings Panel", OnPointer.MenuType.Settings, -20, 0);
        Transform s = settingsPanel.transform;
        Label("Volume Label", s, "", -6, 4, "Translation.Settings.VOLUME");
        string[] soundTypes = { "General", "MusicVolume", "SFXVolume" };
        string[] soundPaths = { "GENERAL", "MUSIC", "SOUND_EFFECT" };
        VolumeSettings firstVolume = null;
        for (int i = 0; i < 3; i++)
        {
            // Sliders sit one unit apart, starting at y 3. Each GameObject name is also the sound
            // type given to VolumeSettings and the name the slider command finds.
            var slider = Add<Slider>(soundTypes[i], s, -4, 3 - i);
            Label(soundTypes[i] + " Label", s, "", -7, 3 - i, "Translation.Settings." + soundPaths[i]);
            var volume = slider.gameObject.AddComponent<VolumeSettings>();
            volume._slider = slider;
            volume._mixer = Object.FindObjectOfType<GameHandler>()._mixer;
            volume._soundType = soundTypes[i];
            // The listener drops the new value and only calls SetVolume.
            slider.onValueChanged.AddListener(v => volume.SetVolume());
            // firstVolume ends up as the General slider, which becomes the settings selection
            // target for MenuNavigation.
            if (firstVolume == null) firstVolume = volume;
        }

        var screen = Add<ScreenSettings>("Screen Settings", s, 4, 3);
        Label("Screen Label", s, "", 4, 4, "Translation.Settings.SCREEN");
        screen._fullScreenToggle = Toggle("Full Screen", s, 2, "Translation.Settings.FULL_SCREEN", v => screen.SetFullScreen());
        screen._resDropdown = screen.gameObject.AddComponent<Dropdown>();
        screen._resScrollRect = screen.gameObject.AddComponent<ScrollRect>();
        screen._resParent = Obj("Resolutions", s, 4, 1).transform;
        screen._leftPos = Obj("Res Left Pos", s, -10, 1).transform;
        // The resolution list parent is at x 4, with its left and right positions far out at x -10
        // and 18.
        screen._rightPos = Obj("Res Right Pos", s, 18, 1).transform;
        var resPrefab = Engine.Prefab("Resolution");
        // The template from Engine.Prefab is given a Text component before ScreenSettings receives
        // it.
        resPrefab.AddComponent<Text>();
        screen._resolutionElementPrefab = resPrefab;
        Button("Resolution Left", s, 2, 1, "<", null, op => screen.Left());
        Button("Resolution Right", s, 6, 1, ">", null, op => screen.Right());
        Button("Apply Resolution", s, 4, 0, "", "Translation.Settings.APPLY", op => screen.ApplyResolution());

        Label("Controls Label", s, "", -6, -1, "Translation.Settings.CONTROLS");
        var binds = new[] { Rebinder.Bind.Left, Rebinder.Bind.Right, Rebinder.Bind.Jump };
        for (int i = 0; i < 3; i++)
        {
            // Rebinders are placed one per bind, from y -2 downward.
            var rebinder = Add<Rebinder>("Rebind " + binds[i], s, -4, -2 - i);
            rebinder._bind = binds[i];
            rebinder._background = rebinder.gameObject.AddComponent<Image>();
            rebinder._keyText = Label("Key " + binds[i], rebinder.transform, "");
            // The label path is the bind name in upper case, such as Translation.Settings.LEFT.
            Label(binds[i] + " Label", s, "", -7, -2 - i, "Translation.Settings." + binds[i].ToString().ToUpper());
            var button = rebinder.gameObject.AddComponent<Button>();
            // The Button shares the rebinder's object, so clicking it starts Rebind.
            button.onClick.AddListener(rebinder.Rebind);
        }

        Label("Language Label", s, "", 4, -1, "Translation.Settings.LANGUAGE");
        var language = Add<TranslationUI>("Language", s, 4, -2);
        // The language picker repeats the resolution picker's layout: a list parent, far left and
        // right positions, a Text template, and left, right and apply buttons.
        language._parent = Obj("Languages", s, 4, -2).transform;
        language._leftPos = Obj("Language Left Pos", s, -10, -2).transform;
        language._rightPos = Obj("Language Right Pos", s, 18, -2).transform;
        var languagePrefab = Engine.Prefab("Language");
        languagePrefab.AddComponent<Text>();
        language._languageElementPrefab = languagePrefab;
        Button("Language Left", s, 2, -2, "<", null, op => language.Left());
        Button("Language Right", s, 6, -2, ">", null, op => language.Right());
        Button("Apply Language", s, 4, -3, "", "Translation.Settings.APPLY", op => language.Apply());

        Label("In Game Label", s, "", 4, -4, "Translation.Settings.IN_GAME");
        // These listeners read GameHandler._instance when the toggle changes, not when the scene
        // is built.
        Toggle("Show Timer", s, -5, "Translation.Settings.SHOW_TIMER", v => GameHandler._instance.SetShowTimer(v));
        Toggle("Show Deaths", s, -6, "Translation.Settings.SHOW_DEATH", v => GameHandler._instance.SetShowDeath(v));
        Toggle("Show Collectibles", s, -7, "Translation.Settings.SHOW_COLLECTIBLES", v => GameHandler._instance.SetShowCollectibles(v));

        var creditsPanel = Panel("Credits Panel", OnPointer.MenuType.Credits, 0, 20);
        var creditsContent = Obj("Credits Content", creditsPanel.transform);
        // The panel's _toActive holds the credits content, while each credit entry has its own
        // names label.
        creditsPanel._toActive = new[] { creditsContent };
        Label("Credits Title", creditsContent.transform, "", 0, 3, "Translation.Credits.DEV_AND_PUB_BY");
        var creditsContainer = Add<CreditsContainer>("Credits Container", creditsPanel.transform);
        var entries = new List<OnPointer>();
        string[] people = { "Programming", "Music", "Art" };
        for (int i = 0; i < people.Length; i++)
        {
            // Entries start at x -4 and y 1, -0.5 and -2. Each open position lies two units to the
            // right on the same row, and CreditsContainer.SetPositions moves a clicked entry
            // there.
            var entry = Button(people[i], creditsContainer.transform, -4, 1 - 1.5f * i, people[i].ToUpper(), null, op => op.CreditsButtonClick());
            entry._positions = new[] { Obj(people[i] + " Open", creditsContainer.transform, -2, 1 - 1.5f * i).transform };
            entry._toActive = new[] { Label(people[i] + " Names", entry.transform, "The " + people[i].ToLower() + " team", 4, 0).gameObject };
            // Names start hidden, and SetPositions shows them only for the opened entry.
            entry._toActive[0].SetActive(false);
            entries.Add(entry);
        }
        creditsContainer._credits = entries.ToArray();

        // Back is one shared button parked below the view, with (-7, -4) as its shown position.
        var back = Button("Back", null, 0, -20, "", "Translation.General.BACK", op => op.Back());
        back._menuType = OnPointer.MenuType.Back;
        back._positions = new[] { Obj("Back Shown", null, -7, -4).transform };

        var navigation = Add<MenuNavigation>("Menu Navigation");
        // Each menu's first selection is set here: the neon button, Play, the first level's
        // button, the General slider and the first credit entry.
        navigation._startButton = neon.gameObject;
        navigation._mainMenuButton = play.gameObject;
        navigation._levelSelectionButton = container._levels[0]._button.gameObject;
        navigation._settingsButton = firstVolume.gameObject;
        navigation._creditsButton = entries[0].gameObject;
    }

    static BoxCollider2D Box(string name, float x, float y, float width, float height, string layer = "Default", bool trigger = false)
    {
        var box = Add<BoxCollider2D>(name, null, x, y);
        // Boxes are unparented, so x and y are world coordinates of the box centre, and layer
        // names the layer the object goes on.
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        return box;
    }

    public static void Level(int levelID)
    {
        Persistent();
        Common();
        var touch = Add<TouchManager>("Touch");
        // The TouchManager and the SpecificTouchControl share one object and are linked to each
        // other.
        touch.gameObject.AddComponent<SpecificTouchControl>().touchManager = touch;

        var music = Source("Music", null, BeatClip("Music"), true);
        var peer = music.gameObject.AddComponent<AudioPeer>();
        var layer = Source("Music Layer", null, BeatClip("Music Layer", 200), false);
        // The main music plays on awake. The layer starts silent and not playing, and the
        // checkpoint below lists it for enabling.
        layer.volume = 0;
        var collectibleSound = Source("Collectible Sound", null, BeatClip("Collectible Sound", 300), true);

        var game = Add<GameManager>("GameManager");
        game._levelID = levelID;
        game._levelProperties = Properties(levelID);
        game._startSources.Add(music);
        game._musicSources = new[] { music, layer };
        // One flag per entry of _musicSources, so both arrays have length 2.
        game._isSourcePlaying = new bool[2];
        var hud = Obj("HUD");
        // The timer label sits in its own panel object, and the other HUD items sit directly under
        // HUD, all on the row at y 4.
        game._timeUI = Label("Timer", Obj("Timer Panel", hud.transform, -7, 4).transform, "");
        game._deathUI = Label("Deaths", hud.transform, "", -4, 4);
        game._collectibleUI = Label("Collectibles", hud.transform, "", -1, 4).gameObject;
        game._wagonImage = Add<Image>("Wagon Icon", hud.transform, 2, 4);
        game._pauseButton = Obj("Pause Button", hud.transform, 7, 4);
        game._pauseUI = Obj("Pause");
        game._continue = Add<Button>("Continue", game._pauseUI.transform, 0, 1);
        // Continue toggles the pause state, while Restart and Menu call the GameManager directly.
        game._continue.onClick.AddListener(game.TogglePause);
        Add<Button>("Restart", game._pauseUI.transform, 0, 0).onClick.AddListener(game.Restart);
        Add<Button>("Menu", game._pauseUI.transform, 0, -1).onClick.AddListener(game.BackToMenu);

        var recap = Add<LevelRecap>("Recap");
        recap._content = Obj("Recap Content", recap.transform);
        Transform r = recap._content.transform;
        recap._levelName = Label("Recap Level", r, "", 0, 3);
        recap._collectibles = Label("Recap Collectibles", r, "", -3, 1);
        recap._time = Label("Recap Time", r, "", 0, 1);
        recap._deaths = Label("Recap Deaths", r, "", 3, 1);
        recap._score = Label("Recap Score", r, "", 0, 0);
        recap._firstButton = Button("Next", r, -3, -2, "NEXT", null, op => op.NextLevel()).gameObject;
        Button("Replay", r, 0, -2, "REPLAY", null, op => op.Replay());
        Button("To Menu", r, 3, -2, "MENU", null, op => op.ToMenu());
        // The recap starts inactive, so LevelRecap's Awake, which hides the content, runs only
        // when the recap is first activated. Display then shows the content.
        recap.gameObject.SetActive(false);
        game._recap = recap;

        var player = Add<CharacterController>("Player", null, 0, 0.75f);
        player.tag = "Player";
        player.gameObject.layer = LayerMask.NameToLayer("Player");
        // The 1.5-unit box centred at y 0.75 has its bottom at y 0, the top of the ground box,
        // which is centred at -0.5 and one unit tall.
        player.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        player.GetComponent<Rigidbody2D>().gravityScale = 3;
        player.GetComponent<Rigidbody2D>().freezeRotation = true;
        player._facingRight = true;
        player._speed = 10;
        player._jumpForce = 15;
        player._wallJumpForce = 12;
        player._onRopeJumpForce = 12;
        // Each mask is 1 shifted left by the layer index, so if Ground were layer 8 the mask would
        // be 256.
        player._groundCheckLayer = 1 << LayerMask.NameToLayer("Ground");
        player._wallSlideLayer = 1 << LayerMask.NameToLayer("Wall");
        player._trail = Particles("Trail", player.transform);
        player._wallSlideTrail = Particles("Wall Slide Trail", player.transform);
        player._highSpeedTrail = Particles("High Speed Trail", player.transform);
        player._superFallTrail = Particles("Super Fall Trail", player.transform);
        player._wallJumpTrail = Obj("Wall Jump Trail", player.transform);
        // Every effect field shares one placeholder prefab.
        player._jumpFX = player._wallJumpFX = player._accelerationFX = player._superLandingFX = player._deathFX
            = player._respawnFX = player._ropePickFX = player._victory1FX = player._victory2FX = Engine.Prefab("FX");
        player._audiopeer = peer;

        var vcam = Add<CinemachineVirtualCamera>("Virtual Camera", null, 0, 0);
        var cameras = Add<CameraManager>("Camera Manager");
        // The single virtual camera is registered with CameraManager and also handed to
        // CameraAnimation.
        cameras._virtualCameras.Add(vcam);
        Add<CameraAnimation>("Camera Animation")._vCam = vcam;

        var reset = Add<ResetAudio>("Reset Audio");
        reset._sources.Add(music);
        reset._operator = ResetAudio.Operator.HigherEqual;
        // On death the listeners run in the order added: the death count rises, the music source
        // is reset, then ResetAudioSpecifics runs.
        player.OnDeath.AddListener(game.IncreaseDeathCount);
        player.OnDeath.AddListener(reset.ResetSource);
        player.OnDeath.AddListener(game.ResetAudioSpecifics);

        // The ground spans x -10 to 60 with its top at y 0, and the wall at x -8 closes the left
        // end up to y 10. From left to right come the checkpoint at x 10, the kill zone at 16, the
        // collectible at 22, the raised platform at 30 and the end at 40.
        Box("Ground", 25, -0.5f, 70, 1, "Ground");
        Box("Wall", -8, 5, 1, 10, "Wall");

        var checkpoint = Box("Checkpoint", 10, 1, 1, 2, "Default", true).gameObject.AddComponent<Checkpoint>();
        checkpoint._id = 1;
        // The respawn marker at local y -0.25 lands at world y 0.75, the player's starting height.
        checkpoint._respawn = Obj("Respawn", checkpoint.transform, 0, -0.25f).transform;
        checkpoint._toEnable.Add(layer);
        checkpoint.OnReached.AddListener(game.CheckpointReached);
        checkpoint.MusicOnReached.AddListener(game.ActivateMusic);

        var kill = Box("Kill Zone", 16, 0.5f, 1, 1, "Default", true).gameObject.AddComponent<EventOnTrigger>();
        // Entering this trigger calls player.Death directly.
        kill.OnTrigger.AddListener(player.Death);

        var collectible = Box("Collectible", 22, 1, 1, 1, "Default", true).gameObject.AddComponent<Collectible>();
        collectible._sprite = Obj("Note", collectible.transform);
        collectible._OnBeatFx = collectible._OnPickedFx = Engine.Prefab("FX");
        collectible._source = collectibleSound;
        collectible._audiopeer = peer;
        collectible._wantedValue = 0.6f;
        collectible._MusicOnPicked.AddListener(game.ActivateMusic);

        // On the Ground layer, the platform falls inside the player's ground-check mask. It is
        // given band 1 of the shared AudioPeer and a wanted value of 0.6.
        var platform = Box("Rythm Platform", 30, 3, 4, 0.5f, "Ground").gameObject.AddComponent<RythmCollider>();
        platform.gameObject.AddComponent<LineRenderer>();
        platform._audiopeer = peer;
        platform._band = 1;
        platform._wantedValue = 0.6f;
        platform._color = Color.cyan;
        platform._colorLerpSpeed = 10;
        platform._emissionMultiplier = 2;

        var end = Box("End", 40, 1, 1, 2, "Default", true).gameObject.AddComponent<EventOnTrigger>();
        end._activableOnce = true;
        // The end trigger is marked activable once, and it calls EndLevel.
        end.OnTrigger.AddListener(game.EndLevel);
    }
}
