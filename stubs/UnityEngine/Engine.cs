// Stand-in for the Unity engine (UnityEngine): the headless player loop (scene objects, activation, messages, frame, end of frame)
// and StandIn, the stand-in's own control surface used by the start and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const double Eps = 1e-6;
        internal static readonly List<GameObject> objects = new List<GameObject>();      // scene objects, creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // awoken ones
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        internal static readonly List<Component> deferred = new List<Component>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<Object>> prefabBuilders = new Dictionary<string, Func<Object>>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static int assetDepth, deferDepth;
        internal static bool inEndOfFrame;
        internal static string pendingScene, activeScene = "";

        internal sealed class InvokeEntry
        {
            internal readonly MonoBehaviour target; internal readonly string method; internal double due; internal readonly double repeat;
            internal InvokeEntry(MonoBehaviour t, string m, double due, double repeat) { target = t; method = m; this.due = due; this.repeat = repeat; }
        }

        internal static bool InAssetScope => assetDepth > 0;

        internal static void Created(GameObject go) { if (!go.isAsset) objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (var go in objects.ToArray()) if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>The object and its descendants (pre-order); only active ones when activeOnly.</summary>
        internal static List<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (activeOnly && !g.activeSelfRaw) return;
                list.Add(g);
                foreach (var c in g.transform.children.ToArray()) Walk(c.m_GameObject);
            }
            if (!activeOnly || go.activeInHierarchy) Walk(go);
            return list;
        }

        /// <summary>An exception from game code inside the loop: logged and kept in StandIn.Exceptions; the frame goes on, as in Unity.</summary>
        internal static void Report(Exception e)
        {
            StandIn.Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- activation ----

        internal static void ComponentAdded(Component c)
        {
            var go = c.m_GameObject;
            if (go.isAsset || !go.activeInHierarchy) return;
            if (deferDepth > 0) deferred.Add(c); else Wake(c);
        }

        /// <summary>An object became active in the hierarchy (or a clone entered the scene).</summary>
        internal static void Activate(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            foreach (var g in Subtree(go, true))
                foreach (var c in g.components.ToArray()) ComponentAdded(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour mb)
                {
                    behaviours.Add(mb); startQueue.Add(mb);
                    Messages.Call(mb, "Awake", null, false);
                }
                else c.EngineAwake();
            }
            if (!c.destroyed && (!(c is Behaviour b) || b.enabled) && c.m_GameObject.activeInHierarchy) Enable(c);
        }

        internal static void Enable(Component b)
        {
            if (b.enabledCalled) return;
            b.enabledCalled = true;
            if (b is MonoBehaviour) Messages.Call(b, "OnEnable", null, false); else b.EngineEnable();
        }

        internal static void Disable(Component b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            if (b is MonoBehaviour) Messages.Call(b, "OnDisable", null, false); else b.EngineDisable();
        }

        /// <summary>After a change that may have (de)activated go in the hierarchy (was: active before it).</summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (go.destroyed || go.isAsset || was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var g in Subtree(go, false))
                foreach (var c in g.components.ToArray())
                {
                    Disable(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
        }

        internal static void RunDeferred(Action build)
        {
            deferDepth++;
            try { build(); }
            finally
            {
                deferDepth--;
                if (deferDepth == 0)
                {
                    var list = deferred.ToArray();
                    deferred.Clear();
                    foreach (var c in list) Wake(c);
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach (var p in pendingDestroy) if (ReferenceEquals(p.obj, obj) && p.due <= Time.timeD + t) return;
            pendingDestroy.Add((obj, Time.timeD + Math.Max(0, t)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (!go.isAsset && go.activeInHierarchy) Deactivate(go);
                var all = Subtree(go, false);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy", null, false);
                foreach (var g in all)
                {
                    foreach (var c in g.components) Kill(c);
                    g.destroyed = true;
                }
                var parent = go.transform.m_Parent;
                if (!ReferenceEquals(parent, null)) parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead."); return; }
                Disable(c);
                if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
                Kill(c);
                c.m_GameObject.components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
        }

        // ---- the frame ----

        internal static void Frame()
        {
            Time.frameCount++;
            Time.timeD += Time.deltaTime;
            Time.unscaledTimeD += Time.unscaledDeltaTime;
            Input.BeginFrame();
            try
            {
                RunStarts();
                foreach (var mb in behaviours.ToArray())
                    if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "Update", null, false);
                RunStarts();
                RunInvokes();
                foreach (var co in coroutines.ToArray()) if (co.Ready(false)) co.Step(false);
                foreach (var a in animators.ToArray()) a.Tick();
                EndOfFrame();
            }
            finally { Input.EndFrame(); }
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100 && startQueue.Count > 0; guard++)
            {
                bool any = false;
                foreach (var mb in startQueue.ToArray())
                {
                    if (mb.destroyed) { startQueue.RemoveAll(x => ReferenceEquals(x, mb)); continue; }
                    if (!mb.isActiveAndEnabled) continue;
                    startQueue.RemoveAll(x => ReferenceEquals(x, mb));
                    mb.started = true; any = true;
                    Messages.Call(mb, "Start", null, false);
                }
                if (!any) break;
            }
        }

        static void RunInvokes()
        {
            for (int guard = 0; guard < 1000; guard++)
            {
                InvokeEntry next = null;
                foreach (var e in invokes) if (e.due <= Time.timeD + Eps && (next == null || e.due < next.due)) next = e;
                if (next == null) return;
                if (next.repeat > 0) next.due += next.repeat; else invokes.Remove(next);
                if (next.target.destroyed) { invokes.Remove(next); continue; }
                if (!Messages.Call(next.target, next.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + next.target.GetType().Name + "." + next.method + " couldn't be called.");
            }
        }

        internal static void EndOfFrame()
        {
            inEndOfFrame = true;
            try
            {
                foreach (var co in coroutines.ToArray()) if (co.Ready(true)) co.Step(true);
                coroutines.RemoveAll(c => c.done);
                var due = pendingDestroy.FindAll(p => p.due <= Time.timeD + Eps);
                pendingDestroy.RemoveAll(p => p.due <= Time.timeD + Eps);
                foreach (var p in due) DestroyNow(p.obj);
                if (pendingScene != null)
                {
                    string name = pendingScene;
                    pendingScene = null;
                    LoadSceneNow(name);
                }
                objects.RemoveAll(g => g.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
                animators.RemoveAll(a => a.destroyed);
            }
            finally { inEndOfFrame = false; }
        }

        internal static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && ReferenceEquals(go.transform.m_Parent, null) && !go.dontDestroyOnLoad) DestroyNow(go);
            pendingDestroy.RemoveAll(p => p.obj.destroyed);
            activeScene = name;
            RunDeferred(build);
        }

        internal static void Clear()
        {
            foreach (var go in objects) { foreach (var c in go.components) c.destroyed = true; go.destroyed = true; }
            foreach (var p in prefabs.Values) if (p != null) p.destroyed = true;
            objects.Clear(); behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear();
            pendingDestroy.Clear(); deferred.Clear(); scenes.Clear(); prefabBuilders.Clear(); prefabs.Clear(); animators.Clear();
            assetDepth = deferDepth = 0; pendingScene = null; activeScene = "";
            Time.timeD = Time.unscaledTimeD = 0; Time.frameCount = 0; Time.timeScale = 1;
        }
    }

    /// <summary>The stand-in's own controls (no Unity counterpart): used by the start and the tests, never by game code.</summary>
    public static class StandIn
    {
        public static List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        /// <summary>What Application.internetReachability reports (default: reachable).</summary>
        public static bool InternetReachable = true;
        /// <summary>Exceptions thrown by game code inside messages, coroutines, Invoke and UI events (logged, then the frame goes on, as in Unity).</summary>
        public static List<Exception> Exceptions = new List<Exception>();

        /// <summary>Destroys every object, clears scenes, prefabs and registries, time 0, PlayerPrefs reloaded from that path, Random seeded.</summary>
        public static void Reset(string persistentDataPath, int seed)
        {
            Engine.Clear();
            Application.persistentDataPathValue = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(Application.persistentDataPathValue);
            PlayerPrefs.Load();
            Random.InitState(seed);
            Input.Clear();
            Camera.ResetDefault();
            Social.Clear();
            MainThread.Instance.Clear();
            OpenedUrls.Clear(); QuitRequested = false; InternetReachable = true; Exceptions.Clear();
        }

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void RegisterPrefab(string path, Func<Object> build) { Engine.prefabBuilders[path] = build; Engine.prefabs.Remove(path); }

        /// <summary>Everything created inside build is an asset: in no scene, given no messages; Instantiate clones it into the scene.</summary>
        public static T Asset<T>(Func<T> build) where T : Object
        {
            Engine.assetDepth++;
            try { return build(); }
            finally { Engine.assetDepth--; }
        }

        public static void LoadSceneNow(string name)
        {
            MainThread.Run(() =>
            {
                Engine.pendingScene = null;
                Engine.LoadSceneNow(name);
            });
        }

        /// <summary>One frame of 1/60 s: task continuations queued by game code (MainThread), input, Start, Update, Invoke, coroutines, animations, end of frame (WaitForEndOfFrame, Destroy, scene load).
        /// Exceptions from game code are caught where Unity would catch them (logged, kept in Exceptions; the frame goes on).</summary>
        public static void Frame() => MainThread.Run(() => { MainThread.Instance.RunQueued(); Engine.Frame(); });

        public static void SetAppPaused(bool paused) => MainThread.Run(() => SendAll("OnApplicationPause", paused, true));
        public static void QuitApp() => MainThread.Run(() => SendAll("OnApplicationQuit", null, false));

        static void SendAll(string message, object arg, bool hasArg)
        {
            foreach (var mb in Engine.behaviours.ToArray())
                if (!mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, message, arg, hasArg);
        }

        public static void SetTouch(int fingerId, Vector2 screenPos, TouchPhase phase) => Input.SetTouch(fingerId, screenPos, phase);
        public static void ClearTouches() => Input.ClearTouches();
        public static void PressKey(KeyCode key) => Input.PressKey(key);

        /// <summary>A tap on a UI object: pointer enter, down, up, click and exit go to the handlers of the object (or of its nearest
        /// ancestor that has one), as the event system does; Button.onClick runs if interactable. False if the object is inactive.</summary>
        public static bool Click(GameObject go)
        {
            bool taken = false;
            MainThread.Run(() => taken = EventSystems.EventSystem.Tap(go));
            return taken;
        }

        /// <summary>A touch that went down on a UI object (down) or came up from it: as the event system sends them.</summary>
        public static void Pointer(GameObject go, bool down) => MainThread.Run(() => EventSystems.EventSystem.Pointer(go, down));

        /// <summary>Root scene objects in creation order (DontDestroyOnLoad ones included).</summary>
        public static List<GameObject> RootObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.LiveObjects()) if (ReferenceEquals(go.transform.m_Parent, null)) list.Add(go);
            return list;
        }
    }

    /// <summary>
    /// Unity runs game code on one main thread. Game code runs here as a task on this scheduler, so a continuation it
    /// schedules (Task.ContinueWith uses TaskScheduler.Current) is queued and runs on the main thread at the start of
    /// the next frame, in order; an exception it throws is logged and kept like any other from game code.
    /// </summary>
    internal sealed class MainThread : TaskScheduler
    {
        internal static readonly MainThread Instance = new MainThread();
        readonly Queue<Task> queue = new Queue<Task>();

        /// <summary>Runs the action now, on this thread, with this scheduler current; its exception is rethrown as is.</summary>
        internal static void Run(Action action)
        {
            if (Current == Instance) { action(); return; }
            var task = new Task(action);
            task.RunSynchronously(Instance);
            task.GetAwaiter().GetResult();
        }

        internal void RunQueued()
        {
            Task[] due;
            lock (queue) { due = queue.ToArray(); queue.Clear(); }
            foreach (var task in due)
            {
                TryExecuteTask(task);
                if (task.IsFaulted) Engine.Report(task.Exception.InnerException);
            }
        }

        internal void Clear() { lock (queue) queue.Clear(); }

        protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
        // Only Run's own task runs inline; a queued one waits for its frame.
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => !taskWasPreviouslyQueued && TryExecuteTask(task);
        protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
    }
}
