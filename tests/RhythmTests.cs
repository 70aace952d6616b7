/*
 * Builds small scenes in code through Kit.Scene and checks the music-layer, rhythm and helper
 * components against synthetic audio. Tone makes looping clips whose 40 Hz sine falls in spectrum
 * band 1. The Beat objects are set to band 1 with a wanted value of 0.8, so they act during the
 * sine part of each loop and stay idle in the silence. Game, Source, Box and Beat fill in the
 * fields each component reads, and Game supplies the GameManager that music events are routed to.
 * The times in the test comments follow a 0.02 s frame step, and most tests end by requiring no
 * engine errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Kit;

// L8 music layers, L9 rhythm, G5 small parts, G6 context-menu tools, then the audio rules they rest on.
public class RhythmTests
{
    const int Rate = 10240; // 1024-sample spectrum window = 0.1 s; bin k = 10k Hz, so 40 Hz is bin 4, in band 1 (bins 2-5)

    // A looping clip: a sine for the first `on` seconds, then silence.
    static AudioClip Tone(float seconds, float on, float hz = 40)
    {
        // The length is seconds × Rate, truncated. For example, Tone(1, 0.5) gives 10240 samples:
        // 5120 of sine and 5120 of zeros.
        var d = new float[(int)(seconds * Rate)];
        // With on = 0 the loop never runs, so the whole clip is silent.
        for (int i = 0; i < on * Rate; i++) d[i] = Mathf.Sin(2 * Mathf.PI * hz * i / Rate);
        // A mono clip at Rate that is not streamed; SetData writes all samples from offset 0.
        var clip = AudioClip.Create("tone", d.Length, 1, Rate, false);
        clip.SetData(d, 0);
        return clip;
    }

    /// <summary>
    /// Every source loops. The play flag only sets playOnAwake, so sources made with play false are
    /// left for the code under test to start and fade in.
    /// </summary>
    static AudioSource Source(string name, AudioClip clip, float volume = 1, bool play = true)
    {
        var s = Kit.Add<AudioSource>(name);
        s.clip = clip;
        s.loop = true;
        s.volume = volume;
        s.playOnAwake = play;
        return s;
    }

    // The least a GameManager needs to start: a player (not driven here) and its HUD.
    static GameManager Game()
    {
        Kit.Add<CharacterController>("Player").enabled = false;
        var game = Kit.Add<GameManager>("GameManager");
        var hud = new GameObject("HUD").transform;
        game._timeUI = Kit.Add<Text>("Time", hud);
        game._deathUI = Kit.Add<Text>("Deaths", hud);
        game._collectibleUI = new GameObject("Collectibles");
        game._wagonImage = Kit.Add<Image>("Wagon", hud);
        return game;
    }

    /// <summary>
    /// Places a collider on the x axis at y 0. Triggers are the default, and the runner passes
    /// false to get a solid box.
    /// </summary>
    static BoxCollider2D Box(string name, float x, bool trigger = true)
    {
        var box = Kit.Add<BoxCollider2D>(name);
        box.transform.position = new Vector3(x, 0, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Band 1 matches the 40 Hz tone, and 0.8 is the threshold value each rhythm object is given.
    /// </summary>
    static T Beat<T>(string name, AudioPeer peer) where T : RythmObject
    {
        var r = Kit.Add<T>(name);
        r._audiopeer = peer;
        r._band = 1;
        r._wantedValue = 0.8f;
        return r;
    }

    /// <summary>
    /// Passes when got lies within tol of want, bounds included.
    /// </summary>
    static void Near(float want, float got, float tol = 0.01f) { Assert.InRange(got, want - tol, want + tol); }

    [Fact] // L8: trigger events fan into GameManager.ActivateMusic; DisableAllMusic fades all and calls back
    public void L8_MusicLayers()
    {
        GameManager game = null;
        AudioSource a = null, b = null, c = null;
        Transform player = null;
        Kit.Scene(() =>
        {
            game = Game();
            var clip = Tone(1, 1);
            a = Source("A", clip, 0, false);
            b = Source("B", clip);
            c = Source("C", clip, 0, false);
            // A kinematic body tagged Player, starting at x -10, away from both triggers; the test
            // then moves it by setting its position.
            var body = Box("Runner", -10, false).gameObject.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            player = body.transform;
            player.gameObject.tag = "Player";
            var cp = Box("Checkpoint", 0).gameObject.AddComponent<Checkpoint>();
            cp._id = 1;
            cp._respawn = cp.transform;
            cp._toEnable.Add(a);
            cp._toDisable.Add(b);
            // Both fades last 0.1 s, so the 10-frame (0.2 s) waits are long enough for volumes to
            // settle at 1 and 0.
            cp._musicActivationDuration = 0.1f;
            cp.MusicOnReached.AddListener(game.ActivateMusic);
            var ev = Box("Drop", 10).gameObject.AddComponent<EventOnTrigger>();
            ev._toEnable.Add(c);
            ev._musicActivationDuration = 0.1f;
            ev.MusicOnTrigger.AddListener(game.ActivateMusic);
        });
        player.position = Vector3.zero;
        Engine.Run(10);
        Assert.True(a.isPlaying);
        Assert.Equal(1, a.volume);
        Assert.Equal(0, b.volume);
        Assert.False(c.isPlaying);
        player.position = new Vector3(10, 0, 0);
        Engine.Run(10);
        Assert.True(c.isPlaying);
        Assert.Equal(1, c.volume);
        bool done = false;
        // _musicSources is replaced, so DisableAllMusic fades only a and c, and the callback sets
        // done once the fade ends.
        game._musicSources = new[] { a, c };
        game.DisableAllMusic(0.1f, () => done = true);
        Engine.Run(10);
        Assert.True(done);
        Assert.Equal(0, a.volume + c.volume);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L9: a beat (tone 0-0.5 s of each 1 s loop) read by AudioPeer drives the RythmObject family, ParamLine and ParamSprite
    public void L9_RhythmObjectsActOnTheBeat()
    {
        AudioPeer peer = null;
        RythmCollider col = null;
        RythmMovement move = null;
        RythmRotate rot = null;
        RythmExtensible ext = null;
        RythmIcon icon = null;
        Piano piano = null;
        Collectible note = null;
        ParamLine line = null;
        ParamSprite bar = null;
        Kit.Scene(() =>
        {
            Game();
            // The tone sounds for 0.5 s of each 1 s loop, giving one beat per loop.
            peer = Source("Music", Tone(1, 0.5f)).gameObject.AddComponent<AudioPeer>();
            col = Beat<RythmCollider>("Platform", peer);
            col.gameObject.AddComponent<LineRenderer>();
            col.gameObject.AddComponent<BoxCollider2D>().enabled = false;
            move = Beat<RythmMovement>("Mover", peer);
            move.gameObject.AddComponent<LineRenderer>();
            move._pointA = new GameObject("A").transform;
            move._pointB = new GameObject("B").transform;
            move._pointB.position = new Vector3(4, 0, 0);
            // Two steps from A at x 0 to B at x 4 make each beat move 2 units: x 2 after the first
            // beat, 4 after the second, then back to 2 once the ends swap.
            move._steps = 2;
            move._time = 0.1f;
            move._swapDistance = 0.1f;
            rot = Beat<RythmRotate>("Rotor", peer);
            rot._rotation = 15; // reads back as 14.999999
            rot._time = 0.1f;
            rot._rythmFx = Kit.Add<ParticleSystem>("Rotor FX");
            ext = Beat<RythmExtensible>("Stretch", peer);
            ext._wantedScale = new Vector3(2, 2, 1);
            ext._time = 0.1f;
            icon = Beat<RythmIcon>("Icon", peer);
            icon._activated = true;
            icon._wantedScale = new Vector3(2, 2, 1);
            icon._particleSystems = new[] { Kit.Add<ParticleSystem>("Icon FX") };
            icon._particleCount = new[] { 3 };
            piano = Beat<Piano>("Piano", peer);
            piano._keyCount = 4;
            piano._distance = 4;
            piano._pianoKey = Engine.Prefab("Key");
            piano._pianoKey.AddComponent<LineRenderer>();
            piano._pianoKey.AddComponent<BoxCollider2D>();
            note = Beat<Collectible>("Note", peer);
            note._sprite = new GameObject("Sprite");
            note._OnBeatFx = Engine.Prefab("Beat FX");
            note._OnBeatFx.AddComponent<Animator>();
            line = Kit.Add<ParamLine>("Line");
            line._audiopeer = peer;
            line.band = 1;
            line._color = Color.white;
            line._emissionMultiplier = 2;
            // 50 × 0.02 s gives the lerp factor of 1 that the existing comment mentions.
            line.colorLerpSpeed = 50; // lerp factor 1 at 0.02 s
            bar = Kit.Add<ParamSprite>("Bar");
            bar._audiopeer = peer;
            bar.band = 1;
            bar.startscale = 1;
            bar.scaleMultiplier = 1;
        });
        Engine.Run(4); // t = 0.1 s, first beat was at 0.02 s
        Assert.True(icon.transform.localScale.x > 1.5f);
        Assert.True(note._sprite.transform.localScale.x < 0.9f);
        Engine.Run(10); // t = 0.3 s, in the tone
        Assert.True(col.GetComponent<Collider2D>().enabled);
        Near(2, move.transform.position.x);
        // 15 degrees a beat: 15 after the first beat, 30 after the second, and one rotor FX
        // emission per beat.
        Near(15, rot.transform.eulerAngles.z);
        Assert.Equal(1, rot._rythmFx.emittedCount);
        Near(2, ext.transform.localScale.x);
        // Each beat emits _particleCount[0], which is 3: 3 after one beat, 6 after two.
        Assert.Equal(3, icon._particleSystems[0].emittedCount);
        // The piano creates _keyCount (4) keys as its children. After the first beat only key 1's
        // collider is on, and after the second key 1's is off again.
        Assert.Equal(4, piano.transform.childCount);
        Assert.False(piano._keys[0].GetComponent<Collider2D>().enabled);
        Assert.True(piano._keys[1].GetComponent<Collider2D>().enabled);
        // One Beat FX animator exists per beat seen so far: one here, two after the second beat.
        Assert.Single(Object.FindObjectsOfType<Animator>());
        // The expected 2 is white's red channel (1) times _emissionMultiplier (2); in the silence
        // it drops to 0.
        Near(2, line.GetComponent<LineRenderer>().material.GetColor("_EmissionColor").r);
        Assert.True(peer.freqBand[1] > 0);
        // The bar's y scale is startscale 1 plus freqBand[1] × scaleMultiplier 1, so it returns to
        // exactly 1 in the silence.
        Assert.Equal(1 + peer.freqBand[1], bar.transform.localScale.y);
        Engine.Run(25); // t = 0.8 s, silence
        Assert.Equal(0, line.GetComponent<LineRenderer>().material.GetColor("_EmissionColor").r);
        Assert.Equal(1, bar.transform.localScale.y);
        Assert.Equal(1, icon.transform.localScale.x);
        Engine.Run(25); // t = 1.3 s, second beat at about 1.02 s
        Assert.False(col.GetComponent<Collider2D>().enabled);
        Near(4, move.transform.position.x);
        Near(30, rot.transform.eulerAngles.z);
        Near(1, ext.transform.localScale.x);
        Assert.Equal(6, icon._particleSystems[0].emittedCount);
        Assert.False(piano._keys[1].GetComponent<Collider2D>().enabled);
        Near(-1, piano._keys[0].transform.position.y);
        Assert.Equal(2, Object.FindObjectsOfType<Animator>().Length);
        Engine.Run(50); // third beat: the mover has swapped ends and heads back
        Near(2, move.transform.position.x);
        Near(2, ext.transform.localScale.x);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // G5: LoadSceneOnClick ignores clicks during its delay, then loads its scene
    public void G5_LoadSceneOnClick()
    {
        // A delay of 0.1 s means the immediate press is ignored, and a press five frames later
        // (0.1 s) loads TUTORIAL, which is registered as scene 1 with an empty builder.
        Kit.Scene(() => Kit.Add<LoadSceneOnClick>("Splash").delay = 0.1f);
        SceneManager.AddScene(1, "TUTORIAL", () => { });
        Press(KeyCode.Mouse0);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Engine.Run(5);
        Press(KeyCode.Mouse0);
        Assert.Equal("TUTORIAL", SceneManager.GetActiveScene().name);
    }

    [Fact] // G5: FixFrameRate, AudioSourceHelper, SimulatedLoop, TransformSync, LineCollider
    public void G5_SceneHelpers()
    {
        AudioSource helped = null, loop = null;
        Transform target = null, follower = null;
        LineRenderer lr = null;
        Kit.Scene(() =>
        {
            Kit.Add<FixFrameRate>("FPS")._targetFrameRate = 30;
            helped = Source("Helped", Tone(1, 1), 1, false);
            helped.gameObject.AddComponent<AudioSourceHelper>();
            loop = Source("Loop", Tone(0.5f, 0.5f));
            // The clip is 0.5 × 10240 = 5120 samples long; that is the 5120 the log must show.
            loop.gameObject.AddComponent<SimulatedLoop>()._i = 4096;
            target = new GameObject("Target").transform;
            var sync = Kit.Add<TransformSync>("Follower");
            sync._target = target;
            sync._syncPosition = sync._syncRotation = true;
            follower = sync.transform;
            var lc = Kit.Add<LineCollider>("Line");
            lc._update = true;
            lr = lc.GetComponent<LineRenderer>();
            lr.positionCount = 2;
            lr.SetPositions(new[] { Vector3.zero, new Vector3(2, 1, 0) });
        });
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(helped.isPlaying);
        var edge = lr.GetComponent<EdgeCollider2D>();
        // The edge collider copies the line's positions as 2D points.
        Assert.Equal(new[] { Vector2.zero, new Vector2(2, 1) }, edge.points);
        lr.positionCount = 3;
        target.position = new Vector3(1, 2, 0);
        target.eulerAngles = new Vector3(0, 0, 30);
        target.localScale = new Vector3(3, 3, 3);
        // Console output is captured for one frame only, and finally restores stdout even if Frame
        // throws.
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try { Engine.Frame(); } finally { Console.SetOut(stdout); }
        Assert.Contains("5120", log.ToString());
        Assert.Equal(new Vector3(1, 2, 0), follower.position);
        Near(30, follower.eulerAngles.z);
        // Position and rotation follow the target, but scale does not, so the follower stays at 1
        // while the target is at 3.
        Assert.Equal(new Vector3(1, 1, 1), follower.localScale);
        // With _update set, raising the line's positionCount to 3 makes the edge collider have
        // three points after the next frame.
        Assert.Equal(3, edge.points.Length);
        Engine.RunSeconds(0.3f);
        Assert.True(loop.timeSamples < 1500);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // G5: PF shows one part; the arrow keys switch, wrapping at both ends
    public void G5_PF()
    {
        PF pf = null;
        Kit.Scene(() =>
        {
            pf = Kit.Add<PF>("Parts");
            for (int i = 0; i < 3; i++) pf.parts.Add(new GameObject("Part " + i));
            pf.showIndex = 1;
        });
        Func<int[]> shown = () => pf.parts.Select((p, i) => p.activeSelf ? i : -1).Where(i => i >= 0).ToArray();
        Assert.Equal(new[] { 1 }, shown());
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        Assert.Equal(new[] { 0 }, shown());
        Press(KeyCode.LeftArrow);
        Assert.Equal(new[] { 2 }, shown());
    }

    [Fact] // G5: GetContactPoint, CalcBallisticVelocityVector, SetTriggerOneFrame, ToTimerString, SerializableDictionary
    public void G5_Extensions()
    {
        BoxCollider2D wall = null;
        Animator anim = null;
        Kit.Scene(() =>
        {
            wall = Box("Wall", 5, false);
            wall.size = new Vector2(2, 2);
            wall.gameObject.layer = 8;
            Box("Other layer", 2, false);
            anim = Kit.Add<Animator>("Animated");
        });
        // The wall is centred at x 5 and is 2 wide, so its near face is at x 4. The box at x 2
        // lies on the path but is not on layer 8, and the contact is still on the wall.
        Assert.Equal(new Vector3(4, 0, 0), CollisionExtension.GetContactPoint(new GameObject("From").transform, wall));

        // The target (6, 0, 8) is 10 units away horizontally. The velocity must leave at 30
        // degrees, come back to height 0 after 10/flight seconds, and point 6/10 = 0.6 of the way
        // along x.
        Vector3 v = VectorExtension.CalcBallisticVelocityVector(Vector3.zero, new Vector3(6, 0, 8), 30);
        float flight = new Vector2(v.x, v.z).magnitude, t = 10 / flight;
        Near(30, Mathf.Atan2(v.y, flight) * Mathf.Rad2Deg);
        Near(0, v.y * t - Physics.gravity.magnitude * t * t / 2);
        Near(0.6f, v.x / flight);

        // The bool is set at once and cleared after the next frame.
        anim.SetTriggerOneFrame(anim.gameObject.AddComponent<Text>(), "Expulse");
        Assert.True(anim.GetBool("Expulse"));
        Engine.Frame();
        Assert.False(anim.GetBool("Expulse"));

        // 60.0625 s shows as 1:00 with the fraction .06 at the default size 30; 125.5 s shows as
        // 2:05 with .50 at size 20.
        Assert.Equal("1:00<size=30>.06</size>", 60.0625f.ToTimerString());
        Assert.Equal("2:05<size=20>.50</size>", 125.5f.ToTimerString(20));

        // OnBeforeSerialize takes a snapshot. OnAfterDeserialize rebuilds from it, so changes made
        // in between (clearing the dictionary, adding "c") are lost.
        var dict = new SerializableDictionary<string, int> { { "a", 1 }, { "b", 2 } };
        dict.OnBeforeSerialize();
        dict.Clear();
        dict["c"] = 3;
        dict.OnAfterDeserialize();
        Assert.Equal(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, dict);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // G6 and L9's RythmTool: context-menu tools run from code (private ones by reflection, as the editor does)
    public void G6_ContextMenuTools()
    {
        GameManager game = null;
        RythmTool tool = null;
        RythmExtensible other = null;
        WallGroup group = null;
        TweenMovement[] walls = null;
        EventOnTrigger ev = null;
        InputsManager inputs = null;
        Translator tr = null;
        Kit.Scene(() =>
        {
            game = Game();
            tool = Kit.Add<RythmTool>("Tool");
            tool._audiopeer = Source("Music", Tone(1, 1)).gameObject.AddComponent<AudioPeer>();
            tool._wantedValue = 0.7f;
            tool._range = 0.2f;
            tool._band = 3;
            other = Kit.Add<RythmExtensible>("Other");
            group = Kit.Add<WallGroup>("Walls");
            var inner = Kit.Add<TweenMovement>("Wall 1", group.transform);
            walls = new[] { inner, Kit.Add<TweenMovement>("Wall 2", inner.transform) };
            Kit.Add<TweenMovement>("Hidden", group.transform).gameObject.SetActive(false);
            ev = Kit.Add<EventOnTrigger>("Drop");
            ev._music = new GameObject("Musics").transform;
            for (int i = 0; i < 2; i++) Kit.Add<AudioSource>("Layer " + i, ev._music);
            inputs = Kit.Add<InputsManager>("Inputs");
            inputs.enabled = false;
            Translation.currentLanguage = AvailableLanguage.Français;
            tr = Kit.Add<Translator>("Label");
            tr.gameObject.AddComponent<Text>();
            tr._upperCase = true;
        });
        // Calls a parameterless instance method by name, public or not, and returns its result.
        Func<object, string, object> menu = (o, name) => o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, null);

        // The peer, wanted value, range and band are copied onto the scene's RythmExtensible.
        tool.SetAllRhythmObject();
        Assert.Same(tool._audiopeer, other._audiopeer);
        Assert.Equal((0.7f, 0.2f, 3), (other._wantedValue, other._range, other._band));

        group.Fill();
        // Fill gathers active TweenMovements in hierarchy order, including the nested Wall 2, and
        // skips the inactive Hidden.
        Assert.Equal(walls, group._walls);

        // Each AudioSource under _music is added to both the enable and the disable lists.
        menu(ev, "FindMusics");
        var layers = ev._music.Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).ToList();
        Assert.Equal(layers, ev._toEnable);
        Assert.Equal(layers, ev._toDisable);

        game.FindMusicSources();
        // The peer's source comes first, then the two layers, with one playing flag per source
        // (three).
        Assert.Equal(layers.Prepend(tool._audiopeer.audiosource), game._musicSources);
        Assert.Equal(3, game._isSourcePlaying.Length);

        // The InputsManager is disabled, so _Actions stays null until InitializeActions runs.
        // After that, A reads as Left and Escape as Pause.
        Assert.Null(inputs._Actions);
        menu(inputs, "InitializeActions");
        Input.SetKey(KeyCode.A, true);
        Input.SetKey(KeyCode.Escape, true);
        Assert.True(inputs._Actions.Left.IsPressed && inputs._OtherActions.Pause.IsPressed);
        Assert.False(inputs._Actions.Right.IsPressed);

        // Before _path is changed the label already reads JOUER. Translate then fetches the French
        // entry, upper-cases it, and writes it to both _content and the Text.
        Assert.Equal("JOUER", tr.GetComponent<Text>().text);
        tr._path = "Translation.Settings.JUMP";
        menu(tr, "Translate");
        Assert.Equal("SAUTER", tr._content);
        Assert.Equal("SAUTER", tr.GetComponent<Text>().text);
        Assert.Empty(Engine.Errors);
    }

    // Rules

    [Theory] // ResetAudio: Equal needs the exact checkpoint, HigherEqual any checkpoint at or past _resetID
    [InlineData(ResetAudio.Operator.Equal, 1, true)]
    [InlineData(ResetAudio.Operator.Equal, 2, false)]
    [InlineData(ResetAudio.Operator.HigherEqual, 2, true)]
    [InlineData(ResetAudio.Operator.HigherEqual, 0, false)]
    public void ResetAudio_Operators(ResetAudio.Operator op, int checkpoint, bool resets)
    {
        ResetAudio reset = null;
        AudioSource music = null;
        Kit.Scene(() =>
        {
            Game()._checkpointID = checkpoint;
            music = Source("Music", Tone(2, 2));
            reset = Kit.Add<ResetAudio>("Reset");
            reset._sources.Add(music);
            reset._resetID = 1;
            reset._operator = op;
            reset._volume = 0.6f;
            reset._fadeTime = 0.1f;
        });
        // After about 0.5 s of play, a reset source restarts near its beginning and fades to 0.6
        // within the 0.1 s fade. A source that is not reset keeps running past 0.6 s at volume 1.
        Engine.Run(25);
        reset.ResetSource();
        Engine.Run(10);
        Assert.True(music.isPlaying);
        if (resets) { Near(0.6f, music.volume); Assert.True(music.time < 0.2f); }
        else { Assert.Equal(1, music.volume); Assert.True(music.time > 0.6f); }
        Assert.Empty(Engine.Errors);
    }

    [Fact] // TimedDrop: after StartTimedDrop, fires once on the next loop boundary of its base source
    public void TimedDrop_FiresOnceOnLoopBoundary()
    {
        TimedDrop drop = null;
        AudioSource layer = null;
        int fired = 0;
        Kit.Scene(() =>
        {
            var game = Game();
            drop = Kit.Add<TimedDrop>("Drop");
            drop._baseSource = Source("Base", Tone(0.5f, 0.5f));
            layer = Source("Layer", Tone(1, 1), 0, false);
            drop._toEnable.Add(layer);
            drop._musicActivationDuration = 0.1f;
            drop.MusicOnTime.AddListener(game.ActivateMusic);
            drop.MusicOnTime.AddListener((on, off, d) => fired++);
        });
        // The 0.5 s base clip wraps at 0.5 s and 1 s. The drop starts at 0.62 s, so only the 1 s
        // wrap fires it.
        Engine.Run(30); // t = 0.62 s: one wrap, not started
        drop.StartTimedDrop();
        Engine.Run(15); // t = 0.92 s: no wrap yet
        Assert.Equal(0, fired);
        Engine.Run(10); // t = 1.12 s: wrapped at 1 s
        Assert.Equal(1, fired);
        Assert.True(layer.isPlaying);
        // The enabled layer has looping turned off, and its volume reaches 1 after the 0.1 s fade.
        Assert.False(layer.loop);
        Engine.Run(5);
        Assert.Equal(1, layer.volume);
        // The wraps at 1.5 s and 2 s fall within these 60 frames, yet the drop stays at one
        // firing.
        Engine.Run(60);
        Assert.Equal(1, fired);
        Assert.Empty(Engine.Errors);
    }

    [Theory] // AudioSpecific on a 1 s clip with a 0.5 s delay: Update fires 0.5 s before the end, Invoke 0.5 s after it
    [InlineData(AudioSpecific.UpdateMode.Update, 19)]
    [InlineData(AudioSpecific.UpdateMode.Invoke, 69)]
    public void AudioSpecific_UpdateModes(AudioSpecific.UpdateMode mode, int framesBefore)
    {
        AudioSpecific spec = null;
        AudioSource next = null;
        Kit.Scene(() =>
        {
            spec = Kit.Add<AudioSpecific>("Specific");
            var own = spec.GetComponent<AudioSource>();
            own.clip = Tone(1, 1);
            own.loop = true;
            spec.updateMode = mode;
            spec._activationDelay = 0.5f;
            spec._musicActivationDuration = 0.1f;
            next = Source("Next", Tone(1, 1), 0, false);
            spec._toEnable.Add(next);
        });
        Engine.Run(framesBefore); // 0.1 s before the swap
        Assert.False(spec._activated || next.isPlaying);
        Engine.Run(20);
        Assert.True(spec._activated && next.isPlaying);
        Assert.Equal(1, next.volume);
        // The component's own source fades to 0 while the next source fades to 1.
        Assert.Equal(0, spec.GetComponent<AudioSource>().volume);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // AudioPeer on a 40 Hz sine: band 1 is the loudest, normalised to 1 by its peak; half volume halves it; muted clears; silence reads 0
    public void AudioPeer_BandsAndNormalisation()
    {
        AudioPeer peer = null, silent = null;
        Kit.Scene(() =>
        {
            peer = Source("Music", Tone(1, 1)).gameObject.AddComponent<AudioPeer>();
            silent = Source("Silent", Tone(1, 0)).gameObject.AddComponent<AudioPeer>();
        });
        Engine.Run(10);
        // A silent clip reads 0 in every band, buffer and amplitude, so a peak of zero still gives
        // 0.
        Assert.All(silent.audioBand.Concat(silent.audioBandBuffer).Append(silent._Amplitude).Append(silent._AmplitudeBuffer), x => Assert.Equal(0, x));
        Assert.Equal(1, Array.IndexOf(peer.freqBand, peer.freqBand.Max()));
        Near(1, peer.audioBand[1]);
        float full = peer._Amplitude; // the band sum over the loudest sum seen, here the onset
        Assert.InRange(full, 0.01f, 1);
        // Halving the volume halves the normalised band, and the amplitude drops below three
        // quarters of its full value.
        peer.audiosource.volume = 0.5f;
        Engine.Frame();
        Near(0.5f, peer.audioBand[1]);
        Assert.InRange(peer._Amplitude, 0.01f, full * 0.75f);
        // After the drop, the buffer is still above the current band value.
        Assert.True(peer.bandBuffer[1] > peer.freqBand[1]); // the buffer falls slowly
        peer.audiosource.volume = 0;
        Engine.Frame();
        // With volume 0, every band and buffer reads 0 after a single frame.
        Assert.All(peer.audioBand.Concat(peer.freqBand).Concat(peer.bandBuffer), x => Assert.Equal(0, x));
        Assert.Empty(Engine.Errors);
    }

    [Fact] // GeneralAudioPeer takes each band's loudest audible peer; a muted peer is skipped even before it clears itself
    public void GeneralAudioPeer_SkipsMutedPeers()
    {
        GeneralAudioPeer general = null;
        AudioPeer loud = null, soft = null;
        Kit.Scene(() =>
        {
            general = Kit.Add<GeneralAudioPeer>("General"); // updates first, reading its peers' last frame
            loud = Source("Loud", Tone(1, 1)).gameObject.AddComponent<AudioPeer>();
            soft = Source("Soft", Tone(1, 1), 0.5f).gameObject.AddComponent<AudioPeer>();
            general.audiopeers = new[] { loud, soft };
        });
        Engine.Run(10);
        float loudBand = loud.freqBand[1];
        // With both peers playing, the general band follows the loud peer within 1 %, and the soft
        // peer reads about half of it.
        Near(loudBand, general.freqBand[1], loudBand * 0.01f);
        Near(loudBand / 2, soft.freqBand[1], loudBand * 0.01f);
        // After the loud peer is muted, the general band follows the soft peer in the same frame.
        loud.audiosource.volume = 0;
        Engine.Frame();
        Near(soft.freqBand[1], general.freqBand[1], loudBand * 0.01f);
        soft.audiosource.volume = 0;
        Engine.Frame();
        // With every peer muted, the general band reads 0.
        Assert.Equal(0, general.audioBand[1]);
        Assert.Empty(Engine.Errors);
    }
}
