// Stand-in for UnityEngine.SceneManagement (engine not rebuilt): scenes come from the start program's registry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        Engine.SceneData Data => handle != 0 && Engine.scenes.TryGetValue(handle, out var s) ? s : null;
        public string name => Data?.name;
        public string path => Data == null ? null : "Assets/Scenes/" + Data.name + ".unity";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.loaded ?? false;
        public int rootCount => Data?.roots.Count ?? 0;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects() => Data?.roots.Where(g => !g.destroyed).ToArray() ?? new GameObject[0];
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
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
        public static int sceneCountInBuildSettings => Engine.SceneCountInBuild;
        public static Scene GetActiveScene() => new Scene(Engine.activeScene.handle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            Engine.activeScene = Engine.scenes[scene.handle];
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(Engine.scenes.Values.Where(s => s.loaded && s != Engine.dontDestroy && s.buildIndex >= 0).ElementAt(index).handle);
        public static Scene GetSceneByName(string name) => new Scene(Engine.scenes.Values.LastOrDefault(s => s.loaded && s.name == name)?.handle ?? 0);
        public static Scene GetSceneByBuildIndex(int index) => GetSceneByName(Engine.SceneName(index));

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.QueueLoad(name, mode);
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(Engine.SceneName(index), mode);
        public static AsyncOperation LoadSceneAsync(string name) => Engine.QueueLoad(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Engine.QueueLoad(name, mode);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(Engine.SceneName(index), mode);
        public static AsyncOperation UnloadSceneAsync(string name) => Engine.QueueUnload(GetSceneByName(name));
        public static AsyncOperation UnloadSceneAsync(int index) => Engine.QueueUnload(GetSceneByBuildIndex(index));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.QueueUnload(scene);
        public static bool UnloadScene(string name) { var op = UnloadSceneAsync(name); return op != null; }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            Engine.RemoveRoot(go);
            go.sceneRef = scene;
            Engine.scenes[scene.handle].roots.Add(go);
        }
    }
}
