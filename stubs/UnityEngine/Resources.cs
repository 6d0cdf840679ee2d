// Stand-in for UnityEngine.Resources (engine not rebuilt): text, bytes and JSON assets from the Resources folder
// beside the program (copied from src/Resources); ScriptableObjects are filled from their JSON; prefabs come
// from the start program's registry.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FindFile(string path, params string[] exts)
        {
            foreach (var ext in exts)
            {
                var f = Path.Combine(root, path + ext);
                if (File.Exists(f)) return f;
            }
            var dir = Path.GetDirectoryName(Path.Combine(root, path));
            if (Directory.Exists(dir))
                return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            var asset = Engine.GetAsset(path);
            if (asset != null && type.IsInstanceOfType(asset)) return asset;
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = Engine.GetPrefab(path);
                if (prefab != null) return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            // An untyped load of a settings asset finds its class by the asset's name, as the assets here are named after their class.
            if (type == typeof(Object) && FindFile(path, ".json", ".asset") != null)
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .FirstOrDefault(t => typeof(ScriptableObject).IsAssignableFrom(t) && t.Name == Path.GetFileName(path)) ?? type;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var f = FindFile(path, ".json", ".asset");
                if (f == null) return null;
                // Each load builds a new instance and runs Awake and OnEnable on it again, whereas
                // Unity hands back the same object when one path is loaded twice.
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                Engine.Send(so, "Awake");
                Engine.Send(so, "OnEnable");
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var f = FindFile(path, ".txt", ".json", ".bytes", ".csv", ".xml");
                if (f == null) return null;
                return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                var f = FindFile(path, ".png", ".jpg");
                if (f == null) return null;
                var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                tex.LoadImage(File.ReadAllBytes(f));
                return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs at once, so the request is already done when it is returned; in Unity
            // it finishes on a later frame.
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }
        /// <summary>
        /// Frees nothing here and is complete on return; Unity unloads the assets nothing
        /// references, over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    /// <summary>
    /// This stub has no CreateInstance, unlike Unity's ScriptableObject.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
