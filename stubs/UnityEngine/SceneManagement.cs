// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes come from the host's scene table.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string sceneName;
        readonly int sceneHandle;
        internal Scene(string name, int handle) { sceneName = name; sceneHandle = handle; }
        public string name { get { return sceneName; } }
        public bool isLoaded { get { return UnityHost.loadedScenes.Contains(this) || this == UnityHost.DontDestroyScene; } }
        public bool IsValid() { return sceneHandle != 0; }
        public static bool operator ==(Scene a, Scene b) { return a.sceneHandle == b.sceneHandle; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneHandle != b.sceneHandle; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return sceneHandle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseSceneLoaded(Scene s, LoadSceneMode mode) { if (sceneLoaded != null) UnityHost.Guard(() => sceneLoaded(s, mode)); }

        public static int sceneCount { get { return UnityHost.loadedScenes.Count; } }
        public static Scene GetActiveScene() { return UnityHost.activeScene; }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            UnityHost.activeScene = scene;
            return true;
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in UnityHost.loadedScenes) if (s.name == name) return s;
            return default(Scene);
        }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { UnityHost.LoadScene(sceneName, mode, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return UnityHost.LoadScene(sceneName, LoadSceneMode.Single, true); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return UnityHost.LoadScene(sceneName, mode, true); }
        [Obsolete] public static bool UnloadScene(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            if (!s.IsValid()) return false;
            UnityHost.UnloadScene(s);
            return true;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid()) return null;
            AsyncOperation op = new AsyncOperation();
            UnityHost.AtNextFrame(() => { UnityHost.UnloadScene(scene); op.Complete(); });
            return op;
        }
    }
}
