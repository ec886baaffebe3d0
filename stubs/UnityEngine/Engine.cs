// Engine stand-in (not Unity's API): the player loop — scenes, lifecycle messages, coroutines, Invoke, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded, building;
        public readonly List<GameObject> objects = new List<GameObject>();
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public IEnumerable<GameObject> Roots() => objects.Where(g => g.tr.par == null);
    }

    internal static class Engine
    {
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active, ddol;
        // Where new objects go: the scene being built, or null for the prefab space.
        static readonly Stack<SceneData> targets = new Stack<SceneData>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, double time, int frame)> invokes = new List<(MonoBehaviour, string, double, int)>();
        static readonly List<(Object obj, double time)> destroys = new List<(Object, double)>();
        static readonly List<(string name, SceneData unload, LoadSceneMode mode, AsyncOperation op, int frame)> sceneOps = new List<(string, SceneData, LoadSceneMode, AsyncOperation, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        const double Eps = 1e-5;

        static readonly List<GameObject> prefabs = new List<GameObject>();

        // As the player quits: OnDisable then OnDestroy on the live behaviours; then every object of the last game is destroyed (== null).
        internal static void Reset()
        {
            // No OnApplicationQuit is sent here, unlike Unity, which sends it to behaviours before
            // their OnDisable and OnDestroy as the player quits.
            var mbs = SceneObjects(false).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in mbs) if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            foreach (var mb in mbs) if (mb.awoken && !mb.isDestroyed) Call(mb, "OnDestroy");
            foreach (var g in loaded.Append(ddol).Where(s => s != null).SelectMany(s => s.objects).Concat(prefabs.SelectMany(Hierarchy)).ToList())
            {
                g.isDestroyed = true;
                foreach (var c in g.components) c.isDestroyed = true;
            }
            prefabs.Clear(); loaded.Clear(); active = null; ddol = null; targets.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); sceneOps.Clear();
        }

        // ---- scenes and objects ----
        internal static SceneData Target()
        {
            if (targets.Count > 0) return targets.Peek();
            if (active == null) { active = new SceneData("Untitled", -1) { isLoaded = true }; loaded.Add(active); }
            return active;
        }
        static bool Live(SceneData sd) => sd != null && !sd.building && sd.isLoaded;
        internal static void Created(GameObject go) { go.sd = Target(); go.sd?.objects.Add(go); }
        static void MoveScene(GameObject go, SceneData sd) { foreach (var g in Hierarchy(go)) { g.sd?.objects.Remove(g); g.sd = sd; sd?.objects.Add(g); } }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var res = new List<GameObject>();
            void Walk(GameObject g) { res.Add(g); foreach (var c in g.tr.children) Walk(c.go); }
            Walk(root);
            return res;
        }

        // Objects of loaded scenes (DontDestroyOnLoad included), in hierarchy order.
        internal static List<GameObject> SceneObjects(bool activeOnly)
        {
            var res = new List<GameObject>();
            void Walk(GameObject g) { if (g.isDestroyed || (activeOnly && !g.active)) return; res.Add(g); foreach (var c in g.tr.children) Walk(c.go); }
            foreach (var s in ddol == null ? loaded.ToList() : loaded.Append(ddol).ToList())
                if (!s.building) foreach (var r in s.Roots().ToList()) Walk(r);
            return res;
        }

        // A child belongs to its parent's scene, as in Unity.
        internal static void Reparented(GameObject go, bool wasActive)
        {
            var p = go.tr.par;
            if (p != null && p.go.sd != go.sd) MoveScene(go, p.go.sd);
            if (wasActive && !go.activeInHierarchy) Deactivate(go);
            else if (go.activeInHierarchy) Activate(go);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go == null || go.sd == null) return;
            if (go.tr.par != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            MoveScene(go, ddol ??= new SceneData("DontDestroyOnLoad", -1) { isLoaded = true });
        }

        // ---- lifecycle ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition);
            return methods[(type, name)] = m;
        }

        // Messages are found by name, private ones included; an exception is printed and the frame goes on.
        static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            // Any message that returns an IEnumerator is started as a coroutine here, Awake and
            // Update included. Unity runs Start this way but does not let Awake or Update act as
            // coroutines.
            try { if (m.Invoke(mb, null) is IEnumerator e) StartCoroutine(mb, e, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        static void WakeOne(MonoBehaviour mb)
        {
            var g = mb.go;
            if (mb.isDestroyed || g.isDestroyed || !Live(g.sd) || !g.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && !mb.isDestroyed && g.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        internal static void Activate(GameObject root)
        {
            if (!Live(root.sd)) return;
            foreach (var g in Hierarchy(root)) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) WakeOne(mb);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var g in Hierarchy(root))
                if (!g.activeInHierarchy)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb)
                        {
                            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                            StopCoroutines(mb, _ => true);
                        }
        }

        internal static void ComponentAdded(Component c) { if (c is MonoBehaviour mb) WakeOne(mb); }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled) WakeOne(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        static bool Running(MonoBehaviour mb) => mb.onEnabled && !mb.isDestroyed && !mb.destroyQueued && !mb.go.isDestroyed && !mb.go.destroyQueued && mb.go.activeInHierarchy;

        /// <summary>
        /// Only Start, Update and LateUpdate are sent each frame. Unlike Unity, there is no
        /// FixedUpdate or physics step, no OnGUI pass and no rendering between the phases.
        /// </summary>
        internal static void Frame(float seconds)
        {
            Time.Advance(seconds);
            Host.RaiseFrameStarting();
            ProcessSceneOps();
            var mbs = SceneObjects(true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in mbs) if (!mb.started && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in mbs) if (mb.started && Running(mb)) Call(mb, "Update");
            RunCoroutines();
            RunInvokes();
            foreach (var mb in mbs) if (mb.started && Running(mb)) Call(mb, "LateUpdate");
            ProcessDestroys();
            Host.RaiseFrameEnded();
        }

        // ---- coroutines: the first step runs at once; yields null, WaitForSeconds, Coroutine, IEnumerator, AsyncOperation ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.isDestroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                foreach (var w in coroutines.ToArray()) if (!w.done && w.wait == c) { w.wait = null; Step(w); }
                return;
            }
            var y = c.routine.Current;
            c.wait = null; c.child = null; c.waitUntil = 0; c.readyFrame = Time.frameCount + 1;
            // Any other yielded value, WaitForEndOfFrame included, just resumes on the next frame.
            // Unity resumes WaitForEndOfFrame at the end of the same frame, after rendering.
            switch (y)
            {
                case WaitForSeconds ws: c.waitUntil = Time.timeD + ws.seconds; break;
                case Coroutine co: if (!co.done) c.wait = co; break;
                case AsyncOperation op: c.wait = op; break;
                case IEnumerator e:
                    var ch = new Coroutine { owner = c.owner, routine = e, implicitChild = true };
                    coroutines.Add(ch);
                    c.child = ch;
                    Step(ch);
                    if (!ch.done) c.wait = ch;
                    break;
            }
        }

        static bool Alive(MonoBehaviour mb) => !mb.isDestroyed && !mb.go.isDestroyed && mb.go.activeInHierarchy;

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c.owner)) { Stop(c); continue; }
                if (c.wait is Coroutine || Time.frameCount < c.readyFrame) continue;
                if (c.wait is AsyncOperation op && !op.done) continue;
                if (Time.timeD < c.waitUntil - Eps) continue;
                Step(c);
            }
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            if (c.child != null && c.child.implicitChild) Stop(c.child);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> pred)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner == (object)owner && !c.done && pred(c)) Stop(c);
        }

        // ---- Invoke (scaled time, from the next frame on) ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time) => invokes.Add((mb, name, Time.timeD + time, Time.frameCount + 1));
        internal static void CancelInvoke(MonoBehaviour mb) => invokes.RemoveAll(e => e.mb == (object)mb);

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (!e.mb.isDestroyed && (Time.frameCount < e.frame || Time.timeD < e.time - Eps)) continue;
                invokes.Remove(e);
                if (e.mb.isDestroyed) continue;
                var m = FindMethod(e.mb.GetType(), e.name);
                if (m == null) { Debug.LogError($"Trying to Invoke method: {e.mb.GetType().Name}.{e.name} couldn't be called."); continue; }
                try { m.Invoke(e.mb, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }

        // ---- Destroy: at the end of the frame (or after t seconds); OnDisable then OnDestroy ----
        internal static void QueueDestroy(Object obj, float t)
        {
            if (Object.Dead(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (t <= 0) { if (obj.destroyQueued) return; obj.destroyQueued = true; }
            destroys.Add((obj, Time.timeD + Math.Max(0, t)));
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 20; pass++)
            {
                var due = destroys.Where(d => d.time <= Time.timeD + Eps).ToList();
                if (due.Count == 0) return;
                destroys.RemoveAll(d => d.time <= Time.timeD + Eps);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject go)
            {
                var all = Hierarchy(go);
                var mbs = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in mbs) if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                foreach (var mb in mbs) if (mb.awoken) Call(mb, "OnDestroy");
                go.tr.par?.children.Remove(go.tr);
                foreach (var g in all)
                {
                    g.sd?.objects.Remove(g);
                    foreach (var c in g.components) { c.isDestroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    g.isDestroyed = true;
                }
            }
            else
            {
                var comp = (Component)obj;
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                comp.go.components.Remove(comp);
                comp.isDestroyed = true;
            }
        }

        static void Forget(MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvoke(mb); }

        // ---- scene loading: a request takes effect at the start of the next frame ----
        internal static int BuildIndex(string name) => builders.FindIndex(b => b.name == name);

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            if (BuildIndex(name) < 0) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings."); return null; }
            var op = new AsyncOperation();
            sceneOps.Add((name, null, mode, op, Time.frameCount));
            return op;
        }

        internal static AsyncOperation RequestUnload(SceneData sd)
        {
            // Unity refuses to unload the last loaded scene and logs an error. Here that scene is
            // unloaded anyway; UnloadNow then leaves no active scene until Target makes an
            // Untitled one.
            if (sd == null || !sd.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation();
            sceneOps.Add((null, sd, LoadSceneMode.Single, op, Time.frameCount));
            return op;
        }

        static void ProcessSceneOps()
        {
            foreach (var s in sceneOps.ToArray())
            {
                if (s.frame >= Time.frameCount) continue;
                sceneOps.Remove(s);
                if (s.unload != null) UnloadNow(s.unload); else LoadNow(s.name, s.mode);
                s.op.done = true;
            }
        }

        static void UnloadNow(SceneData sd)
        {
            foreach (var r in sd.Roots().ToList()) DestroyNow(r);
            sd.objects.Clear();
            sd.isLoaded = false;
            loaded.Remove(sd);
            if (active == sd) active = loaded.FirstOrDefault();
        }

        // Single mode drops every scene but DontDestroyOnLoad; the builder runs with waking held back, then the scene wakes.
        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            int index = BuildIndex(name);
            if (mode == LoadSceneMode.Single) { foreach (var old in loaded.ToList()) UnloadNow(old); active = null; }
            var sd = new SceneData(name, index) { building = true, isLoaded = true };
            loaded.Add(sd);
            targets.Push(sd);
            try { builders[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { targets.Pop(); sd.building = false; }
            if (mode == LoadSceneMode.Single || active == null) active = sd;
            foreach (var r in sd.Roots().ToList()) Activate(r);
        }

        internal static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            targets.Push(null);
            try { var root = new GameObject(name); prefabs.Add(root); build?.Invoke(root); return root; }
            finally { targets.Pop(); }
        }
    }
}
