// Stand-in for the Unity engine (UnityEngine.SceneManagement): the host registers each scene of the
// build list with the code that builds it; a load replaces the scene at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Imitates Unity's scene manager: scenes are registered by index with a build delegate, and a
    /// load runs at the next LoadPending.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public class AsyncOperation : YieldInstruction { }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
        static Scene _active = new Scene { buildIndex = -1 };
        static int _pending = -1;

        public static void AddScene(int buildIndex, string name, Action build)
        {
            while (_scenes.Count <= buildIndex) _scenes.Add((null, null));
            _scenes[buildIndex] = (name, build);
        }

        public static Scene GetActiveScene() { return _active; }

        public static void LoadScene(string sceneName) { LoadScene(IndexOf(sceneName)); }
        public static void LoadScene(int sceneBuildIndex)
        {
            // Throws for an index or name not in the list, where Unity logs an error instead.
            if (sceneBuildIndex < 0 || sceneBuildIndex >= _scenes.Count || _scenes[sceneBuildIndex].build == null)
                throw new ArgumentException("Scene " + sceneBuildIndex + " is not in the build list");
            _pending = sceneBuildIndex;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(IndexOf(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return new AsyncOperation();
        }

        static int IndexOf(string name) { return _scenes.FindIndex(s => s.name == name); }

        internal static void LoadPending()
        {
            if (_pending < 0) return;
            int index = _pending;
            _pending = -1;
            Engine.DestroyScene();
            _active = new Scene { name = _scenes[index].name, buildIndex = index };
            Engine.BeginBuild();
            try { _scenes[index].build(); }
            finally { Engine.EndBuild(); }
        }

        internal static void Clear() { _scenes.Clear(); _pending = -1; _active = new Scene { buildIndex = -1 }; }
    }
}
