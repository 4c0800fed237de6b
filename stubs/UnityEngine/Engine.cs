// Stand-in for Unity's player loop: it keeps the scene's objects, wakes them (Awake, OnEnable) once they
// are complete, and runs each frame Start, Update, coroutines, engine parts, LateUpdate, OnGUI and trigger
// events, then destroys and loads scenes at the end of the frame. An exception from a script is printed
// and the frame goes on. EngineDriver is for the example and the tests only; it is not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int building;
        internal static int frame;
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static string activeScene = "";
        /// <summary>Set by Application.Quit.</summary>
        internal static bool quit;
        /// <summary>Outside code run once a frame before the scripts' Update (PUN's message dispatch).</summary>
        internal static event Action BeforeUpdate;
        /// <summary>Outside code run once a frame after LateUpdate (PUN's serialization, ad content).</summary>
        internal static event Action AfterLateUpdate;

        internal static void Created(GameObject go)
        {
            if (building > 0) pendingWake.Add(go);
            objects.Add(go);
        }
        static readonly List<GameObject> pendingWake = new List<GameObject>();

        /// <summary>Runs a build (a scene, a prefab, a copy) with no object waking until it is complete.</summary>
        internal static List<GameObject> Build(Action build)
        {
            building++;
            int start = pendingWake.Count;
            try { build(); }
            finally { building--; }
            var made = pendingWake.Skip(start).ToList();
            pendingWake.RemoveRange(start, pendingWake.Count - start);
            return made;
        }

        internal static void WakeTree(GameObject root)
        {
            if (root.isAsset || building > 0 || !root.activeInHierarchy) return;
            foreach (var c in Tree(root).Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).ToList())
            {
                if (c.destroyed || !c.gameObject.activeInHierarchy) continue;
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            for (int i = 0; i < root.transform.childCount; i++)
                foreach (var g in Tree(root.transform.GetChild(i).gameObject)) yield return g;
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || building > 0) return;
            // On deactivation below, OnDisable goes to every script in the tree, even one that is
            // disabled or never woke, while Unity sends it only to enabled behaviours.
            if (go.activeInHierarchy && !wasActive) WakeTree(go);
            else if (!go.activeInHierarchy && wasActive)
                foreach (var c in Tree(go).SelectMany(g => g.components))
                    if (c is MonoBehaviour m) { Call(m, "OnDisable"); m.StopAllCoroutines(); }
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.isAsset || building > 0 || !go.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled) Call(c, "OnEnable");
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            var key = (t, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var ty = t; ty != null && m == null; ty = ty.BaseType)
                m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[key] = m;
        }

        /// <summary>Calls a script's message method if it has one; an exception is printed as Unity logs it.</summary>
        internal static bool Call(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            // a coroutine Start (or other message) runs as a coroutine, as in Unity
            try { if (m.Invoke(target, args.Length == 0 ? null : args) is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (ArgumentException e) { LogException(e); }
            return true;
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
            Console.WriteLine(string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(6)));
        }

        /// <summary>Sends a message to every active script that has the method, as PUN's callbacks go.</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var c in objects.Where(o => o.activeInHierarchy && !o.isAsset).SelectMany(o => o.components).ToList())
            {
                if (!(c is MonoBehaviour) || !c.Active || !c.awoken) continue;
                if (!Call(c, name, args) && args.Length > 0) Call(c, name);
            }
        }

        internal static void Step(Coroutine co)
        {
            co.lastFrame = frame;
            co.waitFor = null;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case Coroutine other: co.waitFor = other; return;
                    // Any other yielded value waits one frame here, so a WaitForEndOfFrame, which
                    // Unity resumes later in the same frame, would also wait until the next frame.
                    default: return;
                }
            }
            co.done = true;
        }

        internal static GameObject Find(string name)
        {
            var live = objects.Where(o => !o.isAsset && !o.destroyed && o.activeInHierarchy).ToList();
            if (!name.Contains('/')) return live.FirstOrDefault(o => o.name == name);
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            return live.Where(o => o.transform.parent == null && o.name == parts[0]).Select(o => o.transform.Find(parts[1])).FirstOrDefault(t => t != null)?.gameObject;
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            toDestroy.Add(obj);
        }

        /// <summary>
        /// No OnDisable or OnDestroy is called here, for a single component or for a whole tree,
        /// unlike Unity, which calls them on destroyed scripts that were active.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            go.transform.parent?.RemoveChild(go.transform);
            foreach (var g in Tree(go).ToList())
            {
                foreach (var comp in g.components) { comp.destroyed = true; if (comp is MonoBehaviour m) m.StopAllCoroutines(); }
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        // ---- Instantiate: a deep copy of a hierarchy, references inside it pointed at the copy ----
        internal static Object Instantiate(Object original, Action<GameObject> beforeWake)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CloneTree(srcGo, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc) ((Component)pair.Value).CopyFrom(sc, v => v != null && map.TryGetValue(v, out var m) ? m : v);
            });
            copy.name = srcGo.name + "(Clone)";
            beforeWake?.Invoke(copy);
            WakeTree(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            go.transform.SetParentLocal(parent);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            for (int i = 0; i < src.transform.childCount; i++) CloneTree(src.transform.GetChild(i).gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Copies fields as Unity serializes them: a script's public fields of serializable kinds (values,
        /// strings, engine objects, arrays and lists of those); an engine part's fields all.
        /// </summary>
        internal static void CopyFields(object src, object dst, Func<object, object> map, bool all)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked SerializeField and fields whose type is a user class
                    // or struct marked Serializable are skipped here, though Unity's Instantiate
                    // copies both.
                    if (!all && (!f.IsPublic || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map));
                }
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object CloneValue(object v, Func<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map(o);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CloneValue(e, map));
                    return nl;
                case IDictionary d when v.GetType().IsGenericType:
                    var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) nd[e.Key] = e.Value;
                    return nd;
                default: return v;
            }
        }

        // ---- the frame ----
        internal static void Frame(float dt)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            BeforeUpdate?.Invoke();
            var scripts = objects.Where(o => !o.isAsset).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var s in scripts)
                if (s.Active && s.awoken && !s.started) { s.started = true; Call(s, "Start"); }
            foreach (var s in scripts)
                if (s.Active && s.started) Call(s, "Update");
            foreach (var c in objects.Where(o => !o.isAsset && o.activeInHierarchy).SelectMany(o => o.components).ToList())
                if (c.Active && !(c is MonoBehaviour)) c.EngineUpdate();
            foreach (var s in scripts)
            {
                if (!s.Active) continue;
                foreach (var co in s.coroutines.ToList())
                {
                    if (co.done || co.lastFrame == frame) continue;
                    if (co.waitFor != null && !co.waitFor.done) continue;
                    if (Time.time < co.waitUntil) continue;
                    Step(co);
                }
                s.coroutines.RemoveAll(c => c.done);
            }
            foreach (var s in scripts)
                if (s.Active && s.started) Call(s, "LateUpdate");
            GUILayout.labels.Clear();
            // OnGUI runs once a frame here, while Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            foreach (var s in scripts)
                if (s.Active && s.started) Call(s, "OnGUI");
            // Trigger events come at the end of the frame here, while Unity runs physics and its
            // trigger messages before Update.
            Physics.Triggers();
            AfterLateUpdate?.Invoke();
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        internal static void LoadNow(string name)
        {
            // An unregistered scene throws here, while Unity logs an error and goes on.
            if (!scenes.TryGetValue(name, out var builder)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded.");
            var old = SceneManagement.SceneManager.GetActiveScene();
            // Every root object is destroyed here, with no exception for objects that Unity keeps
            // through DontDestroyOnLoad.
            foreach (var o in objects.Where(o => !o.isAsset && o.transform.parent == null).ToList()) DestroyNow(o);
            SceneManagement.SceneManager.RaiseUnloaded(old);
            activeScene = name;
            var made = Build(builder);
            foreach (var root in made.Where(g => g.transform.parent == null && !g.destroyed).ToList()) WakeTree(root);
            var scene = SceneManagement.SceneManager.GetActiveScene();
            SceneManagement.SceneManager.RaiseLoaded(scene, old);
        }

        internal static void AddBeforeUpdate(Action a) => BeforeUpdate += a;
        internal static void AddAfterLateUpdate(Action a) => AfterLateUpdate += a;
    }

    /// <summary>
    /// Drives the stand-in engine from the example and the tests (not Unity API): register scenes and
    /// prefabs, load a scene, run frames, hold keys and touches, see whether the app quit.
    /// </summary>
    public static class EngineDriver
    {
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        /// <summary>Registers a prefab: an asset outside the scene, which never wakes or updates.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            foreach (var g in Engine.Tree(prefab)) { g.isAsset = true; Engine.objects.Remove(g); }
            Resources.prefabs[path] = prefab;
        }
        /// <summary>Builds objects (such as a prefab) with none of them waking.</summary>
        public static T Build<T>(Func<T> build) { T result = default; Engine.Build(() => result = build()); return result; }
        public static void LoadScene(string name) => Engine.LoadNow(name);
        public static void Frame(float deltaTime) => Engine.Frame(deltaTime);
        public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        public static void SetTouches(params Touch[] touches) => Input.touchList = touches;
        /// <summary>True once Application.Quit was called: the player ends after that frame.</summary>
        public static bool QuitCalled => Engine.quit;
        /// <summary>The labels OnGUI drew in the last frame.</summary>
        public static IReadOnlyList<string> GuiLabels => GUILayout.labels.ToList();
        /// <summary>The scene's live objects, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => Engine.objects.Where(o => !o.destroyed).ToList();
    }
}
