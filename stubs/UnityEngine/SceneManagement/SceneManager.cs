// Stand-in for UnityEngine.SceneManagement: a load runs at the end of the frame and calls the host's builder for the scene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        private static Scene active = new Scene("");
        private static string pending;
        private static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        // Stand-in only: the host's builder for each scene name.
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => pending = sceneName;

        /// <summary>
        /// Unity loads a scene by build index; this stub throws for every index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => throw new NotSupportedException("scenes are loaded by name here");

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            loading.Add(op);
            return op;
        }

        // Loads the scene now: the old scene's objects go, the builder makes the new ones, sceneLoaded is raised.
        public static void LoadNow(string sceneName)
        {
            Engine.UnloadScene();
            active = new Scene(sceneName);
            Engine.BeginBuild();
            try
            {
                if (builders.TryGetValue(sceneName, out var build)) build();
                else Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            }
            finally { Engine.EndBuild(); }
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void ProcessPending()
        {
            foreach (var op in loading.ToArray())
            {
                // Progress here rises by a fixed 0.3 per call, capped at 0.9, rather than
                // following real loading as in Unity.
                op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    loading.Remove(op);
                    pending = op.sceneName;
                    op.Complete();
                }
            }
            if (pending == null) return;
            var name = pending;
            pending = null;
            LoadNow(name);
        }

        internal static void Reset() { active = new Scene(""); pending = null; loading.Clear(); sceneLoaded = null; }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        internal void Complete() { progress = 1f; isDone = true; }
    }
}
