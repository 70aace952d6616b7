/*
 * Gives every test the same starting state plus a few helpers for building and stepping scenes.
 * Fresh resets the engine and the language and screen settings, then points persistentDataPath at
 * a new folder under the temp directory. Scene calls Fresh, registers build as scene 0, loads it
 * and runs one frame so the built objects exist. The assembly attribute runs tests one at a time,
 * because they all share this static engine state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared set-up: a fresh engine and save folder, one scene built by the test, and the frame loop.
public static class Kit
{
    public static void Fresh()
    {
        Engine.Reset();
        Translation.currentLanguage = AvailableLanguage.None;
        SteamManager.Language = "english";
        Application.systemLanguage = SystemLanguage.English;
        Screen.fullScreen = true;
        // This indexes the third entry, so the resolution list must hold at least three.
        Screen.currentResolution = Screen.resolutions[2];
        // A new GUID in "N" form gives a folder name that no earlier call used, so save files
        // never leak from one test into another.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    public static void Scene(Action build)
    {
        Fresh();
        SceneManager.AddScene(0, "Test", build);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>
    /// First throws when nothing has this name; when names repeat it returns whichever match
    /// FindObjectsOfType lists first.
    /// </summary>
    public static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);

    /// <summary>
    /// The key is down for one frame and up for the next, so code that looks for a press followed
    /// by a release sees both.
    /// </summary>
    public static void Press(KeyCode key) { Input.SetKey(key, true); Engine.Frame(); Input.SetKey(key, false); Engine.Frame(); }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local transform values, so they are taken relative
        // to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}
