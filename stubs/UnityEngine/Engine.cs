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
        static int nextHandle = 1;
        public readonly int handle = nextHandle++;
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
        // Where new objects go: a scene being built, or null for the prefab space.
        static readonly Stack<SceneData> targets = new Stack<SceneData>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double time)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<SceneOp> sceneOps = new List<SceneOp>();
        internal static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        const double Eps = 1e-5;

        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public double time; public float repeat; public int readyFrame; }
        internal sealed class SceneOp { public string name; public SceneData unload; public LoadSceneMode mode; public AsyncOperation op; public int frame; }

        internal static void Reset()
        {
            loaded.Clear(); active = null; ddol = null; targets.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); sceneOps.Clear();
        }

        // ---- scenes and objects ----
        internal static SceneData Target()
        {
            if (targets.Count > 0) return targets.Peek();
            if (active == null) { active = new SceneData("Untitled", -1) { isLoaded = true }; loaded.Add(active); }
            return active;
        }
        internal static SceneData Ddol() => ddol ??= new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
        internal static bool Live(SceneData sd) => sd != null && !sd.building && sd.isLoaded;

        internal static void Created(GameObject go) { go.sd = Target(); go.sd?.objects.Add(go); }

        internal static void MoveScene(GameObject go, SceneData sd)
        {
            foreach (var g in Hierarchy(go)) { g.sd?.objects.Remove(g); g.sd = sd; sd?.objects.Add(g); }
        }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var res = new List<GameObject>();
            void Walk(GameObject g) { res.Add(g); foreach (var c in g.tr.children) Walk(c.go); }
            Walk(root);
            return res;
        }

        internal static IEnumerable<SceneData> LiveScenes() { foreach (var s in loaded.ToArray()) yield return s; if (ddol != null) yield return ddol; }

        // Objects of loaded scenes (DontDestroyOnLoad included), in hierarchy order.
        internal static List<GameObject> SceneObjects(bool activeOnly)
        {
            var res = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (g.isDestroyed || (activeOnly && !g.active)) return;
                res.Add(g);
                foreach (var c in g.tr.children) Walk(c.go);
            }
            foreach (var s in LiveScenes()) if (!s.building) foreach (var r in s.Roots().ToArray()) Walk(r);
            return res;
        }

        internal static int RootIndex(GameObject go) => go.sd == null ? 0 : go.sd.Roots().ToList().IndexOf(go);

        internal static void Reparented(GameObject go, bool wasActive)
        {
            var p = go.tr.par;
            if (p != null && p.go.sd != go.sd) MoveScene(go, p.go.sd);
            bool now = go.activeInHierarchy;
            if (wasActive && !now) Deactivate(go);
            else if (now) Activate(go);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go == null || go.sd == null) return;
            if (go.tr.par != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            MoveScene(go, Ddol());
        }

        // ---- lifecycle ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            MethodInfo one = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition)
                    {
                        int n = mi.GetParameters().Length;
                        if (n == 0) { m = mi; break; }
                        if (n == 1 && one == null) one = mi;
                    }
            return methods[(type, name)] = m ?? one;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                var r = m.Invoke(mb, null);
                if (r is IEnumerator e) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static void Send(MonoBehaviour mb, string name, object value)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        static void WakeOne(MonoBehaviour mb)
        {
            var g = mb.go;
            if (g == null || mb.isDestroyed || g.isDestroyed || !Live(g.sd) || !g.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && !mb.isDestroyed && g.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        internal static void Activate(GameObject root)
        {
            if (!Live(root.sd)) return;
            foreach (var g in Hierarchy(root))
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) WakeOne(mb);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var g in Hierarchy(root))
            {
                if (g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                        StopCoroutines(mb, _ => true);
                    }
            }
        }

        internal static void ComponentAdded(Component c) { if (c is MonoBehaviour mb) WakeOne(mb); }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled) WakeOne(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        internal static void WakeScene(SceneData sd) { foreach (var r in sd.Roots().ToArray()) Activate(r); }

        static bool Running(MonoBehaviour mb) => mb.onEnabled && !mb.isDestroyed && !mb.destroyQueued && mb.go != null && !mb.go.isDestroyed && !mb.go.destroyQueued && mb.go.activeInHierarchy;

        static List<MonoBehaviour> Behaviours()
        {
            var res = new List<MonoBehaviour>();
            foreach (var g in SceneObjects(true)) foreach (var c in g.components) if (c is MonoBehaviour mb) res.Add(mb);
            return res;
        }

        internal static void Frame(float seconds)
        {
            Time.Advance(seconds);
            Host.RaiseFrameStarting();
            ProcessSceneOps();
            var mbs = Behaviours();
            foreach (var mb in mbs) if (!mb.started && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in mbs) if (mb.started && Running(mb)) Call(mb, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (var mb in mbs) if (mb.started && Running(mb)) Call(mb, "LateUpdate");
            RunCoroutines(true);
            ProcessDestroys();
            Host.RaiseFrameEnded();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.go == null || owner.isDestroyed || !owner.go.activeInHierarchy)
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
            if (!more) { Finish(c); return; }
            var y = c.routine.Current;
            c.wait = null; c.child = null; c.atEndOfFrame = false; c.waitUntilD = 0; c.readyFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds ws: c.waitUntilD = Time.timeD + ws.seconds; break;
                case WaitForEndOfFrame _: c.atEndOfFrame = true; break;
                case Coroutine co: if (!co.done) c.wait = co; break;
                case AsyncOperation op: c.wait = op; break;
                case CustomYieldInstruction cy: c.wait = cy; break;
                case IEnumerator e:
                    var ch = new Coroutine { owner = c.owner, routine = e, implicitChild = true };
                    coroutines.Add(ch);
                    c.child = ch;
                    Step(ch);
                    if (!ch.done) c.wait = ch;
                    break;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var w in coroutines.ToArray())
                if (!w.done && w.wait == c) { w.wait = null; Step(w); }
        }

        static bool Alive(MonoBehaviour mb) => !mb.isDestroyed && mb.go != null && !mb.go.isDestroyed && mb.go.activeInHierarchy;

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c.owner)) { Stop(c); continue; }
                if (endOfFrame) { if (c.atEndOfFrame) { c.atEndOfFrame = false; Step(c); } continue; }
                if (c.atEndOfFrame || c.wait is Coroutine || Time.frameCount < c.readyFrame) continue;
                if (c.wait is AsyncOperation op && !op.isDone) continue;
                if (c.waitUntilD > 0 && Time.timeD < c.waitUntilD - Eps) continue;
                if (c.wait is CustomYieldInstruction cy)
                {
                    bool keep;
                    try { keep = cy.keepWaiting; } catch (Exception ex) { Debug.LogException(ex); keep = false; }
                    if (keep) continue;
                }
                c.waitUntilD = 0;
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

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
            => invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.timeD + time, repeat = repeat, readyFrame = Time.frameCount + 1 });
        internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name));
        internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(e => e.mb == (object)mb && (name == null || e.name == name));

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.mb.isDestroyed) { invokes.Remove(e); continue; }
                if (Time.frameCount < e.readyFrame || Time.timeD < e.time - Eps) continue;
                if (e.repeat > 0) e.time += e.repeat; else invokes.Remove(e);
                var m = FindMethod(e.mb.GetType(), e.name);
                if (m == null) { Debug.LogError($"Trying to Invoke method: {e.mb.GetType().Name}.{e.name} couldn't be called."); continue; }
                try { m.Invoke(e.mb, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }

        // ---- Destroy ----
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

        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject go)
            {
                var all = Hierarchy(go);
                foreach (var g in all) foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                foreach (var g in all) foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed) Call(mb, "OnDestroy");
                foreach (var g in all)
                {
                    foreach (var c in g.components) { c.isDestroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                    g.isDestroyed = true;
                    g.sd?.objects.Remove(g);
                }
                go.tr.par?.children.Remove(go.tr);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) return;
                if (comp is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    Forget(mb);
                }
                comp.go?.components.Remove(comp);
                comp.isDestroyed = true;
            }
            else obj.isDestroyed = true;
        }

        static void Forget(MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvoke(mb, null); }

        // ---- scene loading ----
        internal static int BuildIndex(string name) => builders.FindIndex(b => b.name == name);

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            if (BuildIndex(name) < 0)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            sceneOps.Add(new SceneOp { name = name, mode = mode, op = op, frame = Time.frameCount });
            return op;
        }

        internal static AsyncOperation RequestUnload(SceneData sd)
        {
            if (sd == null || !sd.isLoaded) { Debug.LogError("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation();
            sceneOps.Add(new SceneOp { unload = sd, op = op, frame = Time.frameCount });
            return op;
        }

        static void ProcessSceneOps()
        {
            foreach (var s in sceneOps.ToArray())
            {
                if (s.frame >= Time.frameCount) continue;
                if (s.unload == null && !s.op.allowSceneActivation) { s.op.prog = 0.9f; continue; }
                sceneOps.Remove(s);
                if (s.unload != null) UnloadNow(s.unload); else LoadNow(s.name, s.mode);
                s.op.Finish();
            }
        }

        internal static void UnloadNow(SceneData sd)
        {
            foreach (var r in sd.Roots().ToArray()) DestroyNow(r);
            sd.objects.Clear();
            sd.isLoaded = false;
            loaded.Remove(sd);
            if (active == sd) active = loaded.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(sd));
        }

        internal static SceneData LoadNow(string name, LoadSceneMode mode)
        {
            int index = BuildIndex(name);
            if (mode == LoadSceneMode.Single) { foreach (var old in loaded.ToArray()) UnloadNow(old); active = null; }
            var sd = new SceneData(name, index) { building = true, isLoaded = true };
            loaded.Add(sd);
            targets.Push(sd);
            try { builders[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { targets.Pop(); sd.building = false; }
            if (mode == LoadSceneMode.Single || active == null) active = sd;
            WakeScene(sd);
            SceneManager.RaiseLoaded(new Scene(sd), mode);
            return sd;
        }

        internal static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            targets.Push(null);
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally { targets.Pop(); }
        }
    }
}
