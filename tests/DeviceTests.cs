/*
 * Builds level devices and camera scripts into level 1 and checks, frame by frame, how they move
 * the player, other bodies and cameras. Each test passes its setup to Level, which runs
 * Scenes.Level(1) and the setup inside Kit.Scene, then runs the engine for 2.2 seconds before any
 * check. The player is then driven with Put, Input keys and Engine.Frame or Engine.Run steps.
 * Assertions read velocities, positions, parents and underscore fields on the scripts directly, so
 * renaming such a field breaks these tests. Every test ends by requiring Engine.Errors to be
 * empty.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// L4 devices and L12 camera, each built into a level as a scene file would hold it.
public class DeviceTests
{
    /// <summary>
    /// Reads CharacterController.instance on every access rather than caching it, so it follows the
    /// scene each test builds.
    /// </summary>
    static CharacterController P { get { return CharacterController.instance; } }

    /// <summary>
    /// The 2.2 seconds run after the build, so every test starts from a scene that has already been
    /// updated for that long; time-based expectations below count from that point.
    /// </summary>
    static void Level(Action build)
    {
        Kit.Scene(() => { Scenes.Level(1); build(); });
        Engine.RunSeconds(2.2f);
    }

    /// <summary>
    /// localPosition is set after parenting, so x and y are offsets from parent, or world
    /// coordinates when parent is null. Car relies on this for its children.
    /// </summary>
    static Transform Obj(string name, float x, float y, Transform parent = null)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = new Vector3(x, y, 0);
        return t;
    }

    /// <summary>
    /// Boxes are triggers on the Default layer unless told otherwise; pass trigger false for
    /// ground, platforms or doors that bodies should stand on or hit. The world size is w by h
    /// times any parent scale.
    /// </summary>
    static BoxCollider2D Box(string name, float x, float y, float w, float h, bool trigger = true, string layer = "Default", Transform parent = null)
    {
        var box = Obj(name, x, y, parent).gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        return box;
    }

    /// <summary>
    /// The device sits on a trigger box of w by h, so it reacts when a body's collider overlaps it
    /// rather than on solid contact.
    /// </summary>
    static T Dev<T>(string name, float x, float y, float w = 1, float h = 1) where T : Component
    {
        return Box(name, x, y, w, h).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Zeroing the velocity makes each placement start from rest, so any speed checked afterwards
    /// comes from the device under test.
    /// </summary>
    static void Put(float x, float y)
    {
        P.transform.position = new Vector3(x, y, 0);
        P._rb.velocity = Vector2.zero;
    }

    /// <summary>
    /// Compares by distance, not by exact components; the failure message prints both vectors to
    /// one decimal.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tol = 0.01f)
    {
        Assert.True(Vector3.Distance(want, got) < tol, want + " != " + got);
    }

    static AudioSource Source(string name) { return Kit.Find<AudioSource>(name); }

    /// <summary>
    /// Stops as soon as done holds and asserts it once more, so a condition still false after the
    /// frame limit fails the test instead of stepping forever.
    /// </summary>
    static void RunUntil(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames && !done(); i++) Engine.Frame();
        Assert.True(done());
    }

    [Fact] // L4 Bumper, RythmBumber
    public void BumpersThrowBodiesAlongTheirAxis()
    {
        Bumper bumper = null;
        RythmBumber rythm = null;
        Level(() =>
        {
            bumper = Dev<Bumper>("Bumper", 4, 4);
            rythm = Dev<RythmBumber>("Rythm Bumper", -4, 0.25f, 2, 1);
            foreach (var b in new MonoBehaviour[] { bumper, rythm }) b.gameObject.AddComponent<SpriteRenderer>();
            // Force 20 on both bumpers is why each bump below is expected to give a speed of
            // exactly 20 along the push direction.
            bumper._bumpForce = rythm._bumpForce = 20;
            bumper._cooldown = 1;
            bumper._bumpFx = Kit.Add<ParticleSystem>("Bump FX", bumper.transform);
            rythm._bumpFx = Kit.Add<ParticleSystem>("Rythm FX", rythm.transform);
            rythm._audiopeer = Source("Music").GetComponent<AudioPeer>();
            rythm._band = 1;
            rythm._wantedValue = 0.6f;
        });
        // The bumper's box spans y 3.5 to 4.5, so y 4.8 puts the player just above it for the next
        // frame.
        Put(4, 4.8f);
        Engine.Frame();
        Near(new Vector2(0, 20), P._rb.velocity);
        Assert.Equal(10, bumper._bumpFx.emittedCount);
        // The bump sound is expected on a cloned source while the scene's own SFX Bumper stays
        // silent. The clone is checked again at the end to be destroyed.
        var sound = Source("SFX Bumper(Clone)");
        Assert.True(sound.isPlaying && !Source("SFX Bumper").isPlaying);

        // The test expects these ten frames to fall inside the one-second cooldown. Touching the
        // bumper again must therefore give no push: the player only falls, with vertical speed
        // between -1 and 0.
        Engine.Run(10);
        Put(4, 3);
        Engine.Frame();
        Assert.InRange(P._rb.velocity.y, -1, 0);

        // Moving the player away and waiting one second lets the cooldown expire before the crate
        // is placed below the bumper at y 3.3.
        Put(0, 0.75f);
        Engine.RunSeconds(1);
        var crate = Kit.Add<Rigidbody2D>("Crate");
        crate.gameObject.AddComponent<BoxCollider2D>();
        crate.transform.position = new Vector3(4, 3.3f, 0);
        Engine.Frame();
        // The push follows the side of contact along the bumper's vertical axis: the player above
        // got +20, and the crate below gets -20.
        Near(new Vector2(0, -20), crate.velocity);

        // Waits for the rhythm bumper to be idle before placing the player on it, so the loop
        // below covers the whole wait for its next activation.
        RunUntil(() => !rythm._activated);
        Put(-4, 0.75f);
        // For up to 100 frames, until the bumper activates, the player must not be pushed; this is
        // checked as an upward speed below 1.
        for (int i = 0; i < 100 && !rythm._activated; i++)
        {
            Engine.Frame();
            Assert.True(P._rb.velocity.y < 1, "off beat");
        }
        Assert.True(rythm._activated);
        // The push shows one frame after activation, at 20 to three decimals.
        Engine.Frame();
        Assert.Equal(20, P._rb.velocity.y, 3);
        // After the clip's length, the cloned sound object compares equal to null, the way a
        // destroyed Unity object does.
        Engine.RunSeconds(sound.clip.length);
        Assert.True(sound == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L4 Expulser, TriggerResetForce
    public void ExpulserLaunchesWithoutGravityAndResetForceStops()
    {
        Expulser expulser = null;
        Level(() =>
        {
            expulser = Dev<Expulser>("Expulser", 3, 3);
            // A -90 degree turn about z is what makes this launch go along +x at 20, as checked
            // below.
            expulser.transform.eulerAngles = new Vector3(0, 0, -90);
            expulser._expulsionForce = 20;
            expulser._expulsionFX = Engine.Prefab("FX");
            expulser.gameObject.AddComponent<Animator>();
            // The reset trigger spans x 7.5 to 8.5 and y 1.5 to 4.5, across the flight line at y
            // 3.2. With gravity off, the player keeps that height until the trigger stops it
            // between x 6.7 and 7.5.
            Dev<TriggerResetForce>("Reset Force", 8, 3, 1, 3)._inputLock = 0.5f;
        });
        Put(3, 3.2f);
        Engine.Frame();
        Assert.Equal(20, P._rb.velocity.x, 3);
        Assert.Equal(0, P._rb.gravityScale);
        Assert.True(P._expulsionTime > 1.9f);

        Engine.Run(30);
        Assert.Equal(0, P._rb.velocity.x);
        Assert.InRange(P.transform.position.x, 6.7f, 7.5f);
        Assert.Equal(3.2f, P.transform.position.y, 1);
        Assert.True(P._nonPlayerRelatedInputLock > 0);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L4 SpeedBoost
    public void SpeedBoostAcceleratesOnlyAlongItsDirection()
    {
        Level(() =>
        {
            // Turned 180 degrees, the first boost points left, so walking right through it must
            // not accelerate the player, while the unturned boost at x 6 must.
            Dev<SpeedBoost>("Backward Boost", 3, 0.75f).transform.eulerAngles = new Vector3(0, 0, 180);
            Dev<SpeedBoost>("Boost", 6, 0.75f);
        });
        Input.SetKey(KeyCode.RightArrow, true);
        RunUntil(() => P.transform.position.x > 3.5f);
        Assert.False(P._acceleration);
        RunUntil(() => P.transform.position.x > 6.5f);
        Assert.True(P._acceleration);
        float x = P.transform.position.x;
        Engine.Run(5);
        // More than 3 units in five frames is the high-speed check. Releasing the key for ten
        // frames must then end the acceleration.
        Assert.True(P.transform.position.x - x > 3, "high speed");
        Input.SetKey(KeyCode.RightArrow, false);
        Engine.Run(10);
        Assert.False(P._acceleration);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L4 Swing
    public void SwingGrabsThePlayerAndJumpLetsGo()
    {
        Swing swing = null;
        Level(() =>
        {
            swing = Dev<Swing>("Swing", 4, 4);
            swing._grip = swing.gameObject.AddComponent<HingeJoint2D>();
            swing._grip.enabled = false;
        });
        // The player is placed just above the swing, so the next frame's trigger hooks the
        // player's body to the hinge and unfreezes its rotation so it can swing.
        Put(4, 4.5f);
        Engine.Frame();
        Assert.True(P._onRope);
        Assert.Same(swing, P._Rope);
        Assert.True(swing._grip.enabled);
        Assert.Same(P._rb, swing._grip.connectedBody);
        Assert.False(P._rb.freezeRotation);

        // One frame with Space held is enough to let go. The joint is disabled and emptied,
        // rotation is frozen again, the player leaves upward faster than 10, and the swing stays
        // activated for less than 0.6 seconds.
        Input.SetKey(KeyCode.Space, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Space, false);
        Assert.False(P._onRope);
        Assert.False(swing._grip.enabled);
        Assert.Null(swing._grip.connectedBody);
        Assert.True(P._rb.freezeRotation);
        Assert.True(P._rb.velocity.y > 10);
        Assert.True(swing._activated);
        Engine.RunSeconds(0.6f);
        Assert.False(swing._activated);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L4 PlatformPhysics, TweenMovement, WallGroup
    public void MovingPlatformCarriesThePlayer()
    {
        PlatformPhysics platform = null;
        Level(() =>
        {
            // This is a solid 3 by 0.5 box on Ground that the player can stand on. Its tween goes
            // to (8,6) in one second once the trigger at (4,4) calls the wall group's
            // StartMovement.
            platform = Box("Platform", 4, 3, 3, 0.5f, false, "Ground").gameObject.AddComponent<PlatformPhysics>();
            var move = platform.gameObject.AddComponent<TweenMovement>();
            move._target = Obj("Target", 8, 6);
            move._time = 1;
            var group = Kit.Add<WallGroup>("Walls");
            group._walls = new List<TweenMovement> { move };
            Dev<EventOnTrigger>("Start Walls", 4, 4).OnTrigger.AddListener(group.StartMovement);
        });
        Put(4, 4);
        // 1.3 seconds covers the one-second move. The player must end parented to the platform,
        // one unit above its centre, carried rather than left at the start.
        Engine.RunSeconds(1.3f);
        Assert.Same(platform.transform, P.transform.parent);
        Near(new Vector3(8, 6, 0), platform.transform.position);
        Near(new Vector3(8, 7, 0), P.transform.position, 0.1f);

        // Five frames of jumping must unparent the player and clear the platform's detection of
        // it.
        Input.SetKey(KeyCode.Space, true);
        Engine.Run(5);
        Input.SetKey(KeyCode.Space, false);
        Assert.Null(P.transform.parent);
        Assert.False(platform._playerDetected);
        Assert.Empty(Engine.Errors);
    }

    // A wagon: trigger on the root; children 0 closed mark, 1 floor, 2 line, 3 open mark, 4 door.
    static WagonPhysics Car(float x, float y)
    {
        // Children are created in the order listed above, so their sibling indices match that
        // layout; inserting or reordering a child here shifts them.
        var trigger = Box("Car", x, y, 2, 2);
        var car = trigger.gameObject.AddComponent<WagonPhysics>();
        car._triggerCollider = trigger;
        Obj("Closed", 0, 1.25f, car.transform);
        // The floor spans local y -1.5 to -1.0, so a player put 0.25 below the car centre starts
        // 0.75 above the floor top.
        Box("Floor", 0, -1.25f, 2, 0.5f, false, "Ground", car.transform);
        car._lineCollider = Obj("Line", 0, 1, car.transform).gameObject.AddComponent<EdgeCollider2D>();
        Obj("Open", 3, 1.25f, car.transform);
        Box("Door", 3, 1.25f, 2, 0.5f, false, "Default", car.transform);
        return car;
    }

    [Fact] // L4 Wagon
    public void LoopWagonRidesItsPointsAndDropsThePlayer()
    {
        WagonPhysics car = null;
        GameManager game = null;
        Level(() =>
        {
            game = Object.FindObjectOfType<GameManager>();
            var wagon = Kit.Add<Wagon>("Wagon");
            wagon.transform.position = new Vector3(4, 4, 0);
            // These point, distance and time values fix where the car is checked below: at (6,4)
            // after two more seconds, and at (6,3) turned 180 degrees after 4.5 more.
            wagon._pointCount = 4;
            wagon._distance = 8;
            wagon._wagonCount = 1;
            wagon._time = 8;
            wagon._point = Engine.Prefab("Point");
            wagon._wagon = (car = Car(4, 4)).gameObject;
            wagon._toEnable = new List<AudioSource> { Source("Music Layer") };
            wagon._musicActivationDuration = 0.5f;
            wagon.MusicOnEnd.AddListener(game.ActivateMusic);
        });
        Put(4, 3.75f);
        Engine.Run(3);
        Assert.Same(car.transform, P.transform.parent);
        Assert.True(P._inWagon && car._lineCollider.enabled);
        Assert.True(game._wagonImage.enabled);

        Engine.RunSeconds(2);
        Near(new Vector3(6, 4, 0), car.transform.position);
        Assert.Same(car.transform, P.transform.parent);
        Assert.True(Source("Music Layer").isPlaying && Source("Music Layer").volume > 0);

        Engine.RunSeconds(4.5f);
        // By then the car is upside down and the player is expected out of it, unparented and
        // fallen below y 1.
        Near(new Vector3(6, 3, 0), car.transform.position);
        Assert.Equal(180, car.transform.eulerAngles.z, 1);
        Assert.Null(P.transform.parent);
        Assert.False(P._inWagon);
        Assert.True(P.transform.position.y < 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L4 WagonPhysics, WagonTranslate, PathEditor/LineEditor
    public void PathWagonTravelsInMusicTimeToItsCheckpoint()
    {
        WagonPhysics car = null;
        WagonTranslate translate = null;
        GameManager game = null;
        int ended = 0;
        Level(() =>
        {
            game = Object.FindObjectOfType<GameManager>();
            car = Car(3, 3);
            car._endRotation = 90;
            car._rotationTime = 0.2f;
            var path = Kit.Add<PathEditor>("Path");
            // The path is L-shaped: 2 units up from (3,3) to (3,5), then 4 units right to (7,5), 6
            // units in all.
            path._points = new List<Transform> { Obj("P0", 3, 3), Obj("P1", 3, 5), Obj("P2", 7, 5) };
            translate = car._wagonTranslate = Kit.Add<WagonTranslate>("Translate");
            translate._wagon = car;
            translate._lineEditor = path;
            translate._baseSource = Source("Music");
            translate._checkpointID = 3;
            translate._respawnPos = Obj("Wagon Respawn", 7, 6);
            translate._toEnable = new List<AudioSource> { Source("Music Layer") };
            translate.MusicOnEnd.AddListener(game.ActivateMusic);
            translate.CheckpointOnEnd.AddListener(game.CheckpointReached);
            translate.OnEnd.AddListener(() => ended++);
        });
        Put(3, 2.75f);
        // Standing the player in the car must activate the translation within 5 frames.
        RunUntil(() => translate._activated, 5);
        // left is the Music clip time still to play at activation; t adds up frame times, and t1
        // keeps the moment the car reaches the corner.
        float left = Source("Music").clip.length - Source("Music").time, t = 0, t1 = 0;
        while (ended == 0 && t < 5)
        {
            Engine.Frame();
            t += Time.deltaTime;
            Vector3 at = car.transform.position;
            // Vector3 == tolerates tiny float differences, so the corner is found even if the car
            // stops a hair off it. x stays exactly 3 on the first leg, and y exactly 5 on the
            // second.
            if (t1 == 0 && at == new Vector3(3, 5, 0)) t1 = t;
            if (t1 == 0) Assert.Equal(3, at.x);
            else Assert.Equal(5, at.y);
        }
        // Travel is paced by the music left, not by a fixed speed. The first leg is 2 of 6 units,
        // so the corner comes at left / 3, and the end comes when the clip ends.
        Assert.Equal(left / 3, t1, 1);
        Assert.Equal(left, t, 1);
        Near(new Vector3(7, 5, 0), car.transform.position);

        // One more frame lets the end listeners take effect before checking checkpoint 3, the
        // respawn point (7,6), the music layer and the player leaving the car.
        Engine.Frame();
        Assert.Equal(3, game._checkpointID);
        Near(new Vector3(7, 6, 0), game._respawnPosition);
        Assert.True(Source("Music Layer").isPlaying);
        Assert.True(car._end && !car._triggerCollider.enabled);
        Assert.Null(P.transform.parent);
        Assert.False(P._inWagon);
        // 0.3 seconds exceeds the 0.2-second rotation time, so the car has reached its 90-degree
        // end rotation.
        Engine.RunSeconds(0.3f);
        Assert.Equal(90, car.transform.eulerAngles.z, 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L12 CameraManager.ChangeView, ShakeActualCam
    public void CameraManagerSwitchesAndShakesTheLiveView()
    {
        CinemachineVirtualCamera first = null, second = null;
        CameraManager cameras = null;
        Level(() =>
        {
            cameras = Object.FindObjectOfType<CameraManager>();
            first = cameras._virtualCameras[0];
            // The camera is appended at index 1 and placed at (20,0), so ChangeView(1) from the
            // trigger zone selects it.
            cameras._virtualCameras.Add(second = Obj("Second Camera", 20, 0).gameObject.AddComponent<CinemachineVirtualCamera>());
            Dev<EventOnTrigger>("View Zone", 4, 0.75f).OnTrigger.AddListener(() => cameras.ChangeView(1));
        });
        Put(4, 0.75f);
        Engine.Frame();
        Assert.Equal(1, cameras._actualCamID);
        Assert.True(second.Priority == 1 && first.Priority == 0);

        // A drop from y 20 at 60 units per second downward is expected to shake only the live
        // second camera. The largest offset from its home at (20,0,0) over 60 frames is kept, and
        // the camera must end back there.
        Put(2, 20);
        P._rb.velocity = new Vector2(0, -60);
        float shake = 0;
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            shake = Mathf.Max(shake, Vector3.Distance(second.transform.position, new Vector3(20, 0, 0)));
        }
        Assert.True(shake > 1, "shaken on the super landing");
        Near(new Vector3(20, 0, 0), second.transform.position);
        Assert.Equal(Vector3.zero, first.transform.position);

        // Nothing built in this test stands at x 16, so the switch back to the first camera there
        // comes from level 1 itself.
        Put(16, 0.75f);
        Engine.Frame();
        Assert.True(first.Priority == 1 && second.Priority == 0);
        Assert.Empty(Engine.Errors);
    }

    [Fact] // L12 CameraBehaviour
    public void CameraBehaviourFollowsAndShakes()
    {
        CameraBehaviour cam = null;
        Level(() =>
        {
            cam = Obj("Follow Camera", 0, 5).gameObject.AddComponent<CameraBehaviour>();
            cam.transform.position = new Vector3(0, 5, -10);
            cam._player = Object.FindObjectOfType<CharacterController>().transform;
            cam._player.position = new Vector3(3, 0.75f, 0);
        });
        // The camera has not moved during warm-up although the player stands at x 3, so it keeps
        // that 3-unit x offset. Moving the player to x 5 gives a target x of 2; one frame covers
        // 0.4 of it, and one second reaches it.
        Near(new Vector3(0, 5, -10), cam.transform.position);
        Put(5, 0.75f);
        Engine.Frame();
        Assert.Equal(0.4f, cam.transform.position.x, 3);
        Engine.RunSeconds(1);
        var target = new Vector3(2, 5, -10);
        Near(target, cam.transform.position);

        // Within 10 frames the shake must move the camera more than 0.1 from the target, and one
        // second later the camera must be back.
        cam.Shake(1, 0.2f);
        float shake = 0;
        for (int i = 0; i < 10; i++)
        {
            Engine.Frame();
            shake = Mathf.Max(shake, Vector3.Distance(cam.transform.position, target));
        }
        Assert.True(shake > 0.1f);
        Engine.RunSeconds(1);
        Near(target, cam.transform.position);
        Assert.Empty(Engine.Errors);
    }
}
