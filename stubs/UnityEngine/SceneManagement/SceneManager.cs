// Stand-in for UnityEngine.SceneManagement (engine not rebuilt): scenes come from the start program's registry.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Unlike Unity's Scene, this one defines no == or != operators, so scenes are compared here
    /// through Equals.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        Engine.SceneData Data => handle != 0 && Engine.scenes.TryGetValue(handle, out var s) ? s : null;
        public string name => Data?.name;
        public bool IsValid() => Data != null;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) => sceneLoaded?.Invoke(s, mode);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);

        public static int sceneCount => Engine.scenes.Values.Count(s => s.loaded && s != Engine.dontDestroy && s.buildIndex >= 0);
        public static Scene GetActiveScene() => new Scene(Engine.activeScene.handle);
        public static Scene GetSceneAt(int index) => new Scene(Engine.scenes.Values.Where(s => s.loaded && s != Engine.dontDestroy && s.buildIndex >= 0).ElementAt(index).handle);
        public static Scene GetSceneByName(string name) => new Scene(Engine.scenes.Values.LastOrDefault(s => s.loaded && s.name == name)?.handle ?? 0);

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.QueueLoad(name, mode);
        public static AsyncOperation LoadSceneAsync(string name) => Engine.QueueLoad(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Engine.QueueLoad(name, mode);
        public static AsyncOperation UnloadSceneAsync(string name) => Engine.QueueUnload(GetSceneByName(name));
    }
}
