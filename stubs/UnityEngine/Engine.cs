// The stand-in's runtime (engine not rebuilt): scenes, the lifecycle messages, the frame loop, coroutines,
// Invoke, Destroy and Instantiate's cloning. The start program (host/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class SceneData
        {
            public int handle; public string name; public int buildIndex; public bool loaded;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        internal static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
        internal static SceneData dontDestroy;
        internal static SceneData activeScene;
        static SceneData building;
        static int nextHandle;
        static int deferDepth, prefabDepth;
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string name, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<Action> pendingLoads = new List<Action>();
        static readonly List<Action> nextFrame = new List<Action>();
        /// <summary>Runs an action at the start of the next frame (answers of outside services).</summary>
        public static void RunNextFrame(Action action) => nextFrame.Add(action);
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;

        /// <summary>Messages sent after each frame's Update (the start program's OnGUI pass).</summary>
        public static event Action AfterFrame;

        static Engine() { Reset(); }

        /// <summary>Drops every scene, object, prefab, coroutine and registration: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var s in scenes.Values.ToArray()) foreach (var g in s.roots.ToArray()) DestroyNow(g);
            scenes.Clear(); pendingAwake.Clear(); startQueue.Clear(); coroutines.Clear(); destroyQueue.Clear();
            invokes.Clear(); pendingLoads.Clear(); nextFrame.Clear(); sceneBuilders.Clear(); sceneOrder.Clear(); prefabBuilders.Clear(); prefabs.Clear(); assetBuilders.Clear(); assets.Clear();
            deferDepth = prefabDepth = 0; building = null; fixedAccumulator = 0; AfterFrame = null;
            dontDestroy = NewScene("DontDestroyOnLoad", -1);
            activeScene = NewScene("Untitled", -1);
            activeScene.loaded = true; dontDestroy.loaded = true;
            Time.ResetClock();
            // Every reset seeds the random generator with 0, so each fresh engine draws the same
            // sequence; Unity seeds it differently on each start.
            Random.InitState(0);
            AudioListener.ResetClock();
            Debug.unityLogger.logEnabled = true;
            GUI.pendingClick = null; GUI.drawnLabels.Clear();
            Input.ResetAll();
            SceneManager.ClearEvents();
        }

        static SceneData NewScene(string name, int index)
        {
            var s = new SceneData { handle = ++nextHandle, name = name, buildIndex = index };
            scenes[s.handle] = s;
            return s;
        }

        // ---- registries used by the start program -------------------------------------------

        /// <summary>Registers what a scene holds: the builder creates its GameObjects when the scene loads.</summary>
        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; if (!sceneOrder.Contains(name)) sceneOrder.Add(name); }
        /// <summary>Registers a prefab by its Resources path (for example "Bus/0" or "UIController").</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }
        internal static int SceneIndex(string name) => sceneOrder.IndexOf(name);

        internal static GameObject GetPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var p) && p != null) return p;
            if (!prefabBuilders.TryGetValue(path, out var build)) return null;
            prefabDepth++;
            try { p = build(); }
            finally { prefabDepth--; }
            prefabs[path] = p;
            return p;
        }

        static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Registers another asset (a material, a texture, a clip) by its Resources path.</summary>
        public static void RegisterAsset(string path, Func<Object> build) { assetBuilders[path] = build; assets.Remove(path); }
        internal static Object GetAsset(string path)
        {
            if (assets.TryGetValue(path, out var a) && a != null) return a;
            if (!assetBuilders.TryGetValue(path, out var build)) return null;
            prefabDepth++;
            try { a = build(); } finally { prefabDepth--; }
            if (a != null && string.IsNullOrEmpty(a.name)) a.name = System.IO.Path.GetFileName(path);
            return assets[path] = a;
        }

        /// <summary>Builds a GameObject tree as a prefab asset: never awake, only copied by Instantiate.</summary>
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            prefabDepth++;
            try { return build(); } finally { prefabDepth--; }
        }

        // ---- objects ---------------------------------------------------------------------------

        internal static void Register(GameObject g)
        {
            if (prefabDepth > 0) { g.isPrefab = true; return; }
            AddRoot(g);
        }

        internal static void AddRoot(GameObject g)
        {
            if (g.isPrefab) return;
            var s = building ?? activeScene;
            if (g.sceneRef.IsValid() && scenes.TryGetValue(g.sceneRef.handle, out var own) && own.loaded) s = own;
            g.sceneRef = new Scene(s.handle);
            if (!s.roots.Contains(g)) s.roots.Add(g);
        }

        internal static void RemoveRoot(GameObject g)
        {
            foreach (var s in scenes.Values) s.roots.Remove(g);
        }

        internal static IEnumerable<GameObject> Roots(bool includeInactive) =>
            scenes.Values.Where(s => s.loaded).SelectMany(s => s.roots.ToArray()).Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy));

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive) =>
            Roots(includeInactive).SelectMany(r => r.SelfAndDescendants(includeInactive)).SelectMany(g => type == typeof(GameObject) ? new Object[] { g } : g.Live.Where(type.IsInstanceOfType).Cast<Object>());

        internal static void DontDestroyOnLoad(Object target)
        {
            var g = target is Component c ? c.gameObject : target as GameObject;
            if (g == null) return;
            if (g.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            RemoveRoot(g);
            g.sceneRef = new Scene(dontDestroy.handle);
            dontDestroy.roots.Add(g);
        }

        internal static void ReplaceTransform(GameObject g, Transform t)
        {
            var old = g.transform;
            t.owner = g; t.localPosition = old.localPosition; t.localRotation = old.localRotation; t.localScale = old.localScale;
            t.parentRef = old.parentRef; t.children.AddRange(old.children);
            foreach (var c in old.children) c.parentRef = t;
            if (old.parentRef != null) old.parentRef.children[old.parentRef.children.IndexOf(old)] = t;
            g.components[0] = t;
        }

        // ---- lifecycle -------------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }

        /// <summary>Calls a message on one behaviour if it has it; an exception is logged, as the engine does.</summary>
        public static object Send(object mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(mb, ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray());
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (deferDepth > 0) { pendingAwake.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
                if (!mb.started && !startQueue.Contains(mb)) startQueue.Add(mb);
            }
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.enableCalled)
            {
                mb.enableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(mb); else Deactivate(mb);
        }

        internal static void OnActiveChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var o in Subtree(g, wasActive))
                foreach (var c in o.Live.ToArray())
                {
                    if (now) Activate(c);
                    else { Deactivate(c); if (c is MonoBehaviour mb) StopCoroutines(x => x.owner == mb); }
                }
        }

        internal static void OnParentChanged(GameObject g, bool wasActive) => OnActiveChanged(g, wasActive);

        // The objects under g whose active state follows g's (those active themselves).
        static IEnumerable<GameObject> Subtree(GameObject g, bool _)
        {
            yield return g;
            foreach (var c in g.transform.children.ToArray())
                if (c.gameObject.activeSelfFlag)
                    foreach (var x in Subtree(c.gameObject, _)) yield return x;
        }

        static void FlushAwake()
        {
            if (deferDepth > 0) return;
            while (pendingAwake.Count > 0)
            {
                var list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (var c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
            }
        }

        // ---- destroy ---------------------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null) return;
            destroyQueue.Add((obj, t <= 0f ? -1f : Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var o in g.SelfAndDescendants(true).ToArray()) foreach (var c in o.Live.ToArray()) Deactivate(c);
                foreach (var o in g.SelfAndDescendants(true).Reverse().ToArray())
                {
                    foreach (var c in o.Live.ToArray()) DestroyComponent(c);
                    o.destroyed = true;
                }
                if (g.transform.parentRef != null) g.transform.parentRef.children.Remove(g.transform);
                RemoveRoot(g);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses and
                // logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Deactivate(c);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(x => x.owner == mb);
                invokes.RemoveAll(i => i.mb == mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            startQueue.Remove(c as MonoBehaviour);
        }

        // ---- coroutines and Invoke ---------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(which).ToArray()) { co.done = true; coroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); }
                if (co.done) return;
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waitingOn = cur;
                if (cur is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        enum Phase { Fixed, Update, EndOfFrame }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.waitingOn)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.resumeAt;
                case CustomYieldInstruction c: return phase == Phase.Update && !c.keepWaiting;
                case Coroutine other: return phase == Phase.Update && other.done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update;
            }
        }

        static void TickCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.owner != null && Ready(co, phase)) Advance(co);
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) => invokes.Add((mb, name, Time.time + time, repeat));

        static void TickInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (Time.time < inv.at || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.mb == null) continue;
                if (inv.repeat > 0f) invokes.Add((inv.mb, inv.name, inv.at + inv.repeat, inv.repeat));
                if (inv.mb.isActiveAndEnabled || inv.repeat <= 0f) Send(inv.mb, inv.name);
            }
        }

        // ---- scenes ----------------------------------------------------------------------------

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.run = () => LoadNow(name, mode);
            pendingLoads.Add(() => RunWhenAllowed(op));
            return op;
        }

        static void RunWhenAllowed(AsyncOperation op)
        {
            if (!op.allowSceneActivation) { pendingLoads.Add(() => RunWhenAllowed(op)); return; }
            op.run();
            op.Complete();
        }

        /// <summary>Loads a registered scene at once (the start program's first scene and the tests).</summary>
        public static Scene LoadNow(string name, LoadSceneMode mode)
        {
            if (!sceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return default;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.Values.Where(s => s.loaded && s != dontDestroy).ToArray()) UnloadNow(s);
            var scene = NewScene(name, SceneIndex(name));
            var outer = building;
            building = scene;
            deferDepth++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { deferDepth--; building = outer; }
            scene.loaded = true;
            if (mode == LoadSceneMode.Single || activeScene == null || !activeScene.loaded) activeScene = scene;
            FlushAwake();
            if (mode == LoadSceneMode.Single) Time.OnLevelLoaded();
            SceneManager.RaiseLoaded(new Scene(scene.handle), mode);
            return new Scene(scene.handle);
        }

        internal static void UnloadNow(SceneData s)
        {
            foreach (var g in s.roots.ToArray()) DestroyNow(g);
            s.roots.Clear();
            s.loaded = false;
            if (activeScene == s) activeScene = scenes.Values.FirstOrDefault(x => x.loaded && x != dontDestroy) ?? s;
            SceneManager.RaiseUnloaded(new Scene(s.handle));
        }

        internal static AsyncOperation QueueUnload(Scene scene)
        {
            var op = new AsyncOperation();
            if (scenes.TryGetValue(scene.handle, out var s) && s.loaded)
                pendingLoads.Add(() => { UnloadNow(s); op.Complete(); });
            else return null;
            return op;
        }

        // ---- the frame -------------------------------------------------------------------------

        static IEnumerable<MonoBehaviour> Running() =>
            Roots(false).SelectMany(r => r.SelfAndDescendants(false)).SelectMany(g => g.Live.OfType<MonoBehaviour>()).Where(m => m.enabled && m.awoken).ToArray();

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var list = startQueue.ToArray();
                startQueue.Clear();
                foreach (var mb in list)
                {
                    if (mb.started || mb.destroyed) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    var r = Send(mb, "Start");
                    if (r is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
        }

        static void Call(string message)
        {
            foreach (var mb in Running())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled || !mb.started) continue;
                Send(mb, message);
            }
        }

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate and physics, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Step()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            var answers = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var a in answers) a();
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var l in loads) l();
            FlushAwake();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Call("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                TickCoroutines(Phase.Fixed);
                Time.inFixed = false;
            }
            RunStarts();
            Call("Update");
            TickInvokes();
            TickCoroutines(Phase.Update);
            RunStarts();
            Call("LateUpdate");
            foreach (Camera cam in FindAll(typeof(Camera), false)) if (cam.enabled) cam.Render();
            AfterFrame?.Invoke();
            TickCoroutines(Phase.EndOfFrame);
            // Objects passed to Destroy are removed only here, after cameras, the AfterFrame pass
            // and end-of-frame coroutines, and a delay counts from the Time.time of the call;
            // Unity destroys them after the current Update loop and before rendering.
            foreach (var d in destroyQueue.Where(d => d.at < 0f || Time.time >= d.at).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            PlayerPrefs.FlushIfDirty();
            Input.EndFrame();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

        /// <summary>Sends a message with arguments to every running behaviour (OnApplicationFocus, OnApplicationPause, OnGUI).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in Running()) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, message, args);
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent and prefs are saved; objects are not disabled or
            // destroyed, whereas Unity follows OnApplicationQuit with OnDisable and OnDestroy on
            // every object.
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- Instantiate -------------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original is Component oc ? oc.gameObject : (GameObject)original;
                var map = new Dictionary<Object, Object>();
                deferDepth++;
                GameObject clone;
                try
                {
                    clone = CloneTree(srcGo, map);
                    foreach (var kv in map.ToArray()) if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
                    clone.name = srcGo.name + "(Clone)";
                    clone.isPrefab = false;
                    if (parent != null)
                    {
                        clone.transform.parentRef = parent;
                        parent.children.Add(clone.transform);
                        if (!pos.HasValue && worldStays)
                        {
                            clone.transform.position = srcGo.transform.position;
                            clone.transform.rotation = srcGo.transform.rotation;
                        }
                    }
                    else AddRoot(clone);
                    if (pos.HasValue) clone.transform.position = pos.Value;
                    if (rot.HasValue) clone.transform.rotation = rot.Value;
                }
                finally { deferDepth--; }
                FlushAwake();
                return original is GameObject ? clone : (Object)map[original];
            }
            var copy = original.CloneAsset();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            prefabDepth++;
            GameObject g;
            try { g = new GameObject(src.name); }
            finally { prefabDepth--; }
            g.isPrefab = false;
            g.tag = src.tag; g.layer = src.layer; g.activeSelfFlag = src.activeSelfFlag; g.isStatic = src.isStatic;
            if (src.transform is RectTransform) ReplaceTransform(g, new RectTransform());
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.Live.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.owner = g;
                g.components.Add(nc);
                map[c] = nc;
                pendingAwake.Add(nc);
            }
            foreach (var child in src.transform.children.Where(c => !c.destroyed))
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentRef = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Assembly stubAssembly = typeof(Engine).Assembly;

        static bool Serialized(FieldInfo f, bool stubType) =>
            !f.IsStatic && !f.IsNotSerialized && !f.IsLiteral && (stubType || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool stubType = t.Assembly == stubAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f, stubType)) continue;
                    if (f.IsInitOnly && f.FieldType.IsClass && !f.FieldType.IsArray && f.FieldType != typeof(string)) continue;
                    if (TryCopyValue(f.GetValue(src), f.FieldType, map, depth, stubType, out var v)) f.SetValue(dst, v);
                }
            }
        }

        static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, bool stubType, out object result)
        {
            result = value;
            if (value == null || value is string || type.IsPrimitive || type.IsEnum) return true;
            if (value is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
            if (value is Delegate) return stubType;
            if (depth > 10) return false;
            // The value's runtime type, not the declared field type, decides how it is copied;
            // without SerializeReference, Unity's serializer goes by the declared type.
            var vt = value.GetType();
            if (vt.IsValueType) return true;
            if (vt.IsArray)
            {
                var a = (Array)value;
                var na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCopyValue(a.GetValue(i), vt.GetElementType(), map, depth + 1, stubType, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)value;
                var nl = (IList)Activator.CreateInstance(vt);
                var et = vt.GetGenericArguments()[0];
                foreach (var item in l) nl.Add(TryCopyValue(item, et, map, depth + 1, stubType, out var e) ? e : null);
                result = nl;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var n = Activator.CreateInstance(vt, true);
                CopyFields(value, n, map, depth + 1);
                result = n;
                return true;
            }
            return stubType;
        }
    }
}
