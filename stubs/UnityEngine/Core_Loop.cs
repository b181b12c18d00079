// Stand-in for the UnityEngine engine: the frame loop (EngineHost), Time, coroutines and yield instructions, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This always equals deltaTime, unlike Unity, which returns a smoothed average over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // The step is scaled but never capped, unlike Unity, which limits deltaTime by
            // Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
        internal Coroutine parent;
    }

    // A load or request that finishes in a later frame. Made with an action, it is queued and the
    // host runs the action and completes it at the start of the next frame (while allowSceneActivation).
    public class AsyncOperation : YieldInstruction
    {
        readonly Action activate;
        Action<AsyncOperation> done;
        public bool isDone { get; private set; }
        public float progress { get; protected set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else done += value; }
            remove { done -= value; }
        }

        public AsyncOperation() { }
        public AsyncOperation(Action activate) { this.activate = activate; progress = 0.9f; EngineHost.operations.Add(this); }

        internal void Activate()
        {
            try { activate?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            Finish();
        }
        protected internal void Finish()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            try { done?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    // The host's side of the engine: the start program and the tests drive the world through it.
    public static class EngineHost
    {
        public const string KeptScene = "DontDestroyOnLoad";
        public static string ActiveScene { get; set; } = "";
        internal static string loadingScene;
        internal static string CurrentScene => loadingScene ?? ActiveScene;
        internal static (GameObject go, Type type) constructing;
        internal static bool dirty;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Timer { public MonoBehaviour mb; public string method; public float due, rate; public bool dead; }

        internal static void CancelInvokes(MonoBehaviour mb, string method) =>
            invokes.RemoveAll(t => t.dead = t.mb == (object)mb && (method == null || t.method == method));

        static EngineHost() { Application.quitting += () => SendToAll("OnApplicationQuit"); }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float deltaTime)
        {
            // What the host destroyed between frames (a click's handlers) goes at the end of that frame.
            Flush();
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (var op in operations.ToArray())
                if (op.allowSceneActivation) { operations.Remove(op); op.Activate(); }
            RunStarts();
            // FixedUpdate, and the coroutines waiting on WaitForFixedUpdate, run exactly once per
            // Step whatever its length, unlike Unity, which runs them zero or more times a frame
            // to keep a fixed timestep.
            Broadcast(0);
            Resume(y => y is WaitForFixedUpdate);
            Broadcast(1);
            RunInvokes();
            Resume(y => !(y is WaitForFixedUpdate || y is WaitForEndOfFrame));
            Broadcast(2);
            GUI.BeginFrame();
            // OnGUI runs once per frame here, unlike Unity, which calls it once per GUI event,
            // layout and repaint among them, so usually several times a frame.
            Broadcast(3);
            GUI.EndFrame();
            Resume(y => y is WaitForEndOfFrame);
            Flush();
        }

        /// <summary>Destroys every scene object and clears time, input, timers and registered scenes.</summary>
        public static void Reset()
        {
            objects.RemoveAll(g =>
            {
                if (g.transform.root.gameObject.asset) return false;
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
                return true;
            });
            behaviours.Clear(); foreach (var l in loopLists) l.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); operations.Clear(); doomed.Clear(); scenes.Clear();
            ActiveScene = "";
            loadingScene = null;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        public static void RegisterScene(string name, Action createRoots) => scenes[name] = createRoots;
        public static IEnumerable<string> RegisteredScenes => scenes.Keys;

        /// <summary>Loads a scene's objects: unless additive, first destroys the objects of every scene but the kept one.
        /// Runs the registered createRoots (other scenes are empty); Awake/OnEnable of all it made run after it returns.</summary>
        public static void LoadSceneObjects(string name, bool additive)
        {
            if (!additive)
            {
                UnloadSceneObjects(null);
                ActiveScene = name;
                Time.levelLoadTime = Time.time;
            }
            var prev = loadingScene;
            var old = new HashSet<GameObject>(objects);
            loadingScene = name;
            try { if (scenes.TryGetValue(name, out var create)) create(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loadingScene = prev; }
            if (prev == null)
                foreach (var g in objects.ToArray()) if (!old.Contains(g) && !g.destroyed && g.activeInHierarchy) g.WakeTree();
        }

        /// <summary>Destroys the root objects of the named scene (null: of every scene but the kept one).</summary>
        public static void UnloadSceneObjects(string name)
        {
            foreach (var g in objects.ToArray())
                if (g.transform.parentT == null && !g.asset && !g.destroyed && (name == null ? g.sceneName != KeptScene : g.sceneName == name))
                    g.DestroyNow();
        }

        /// <summary>The live root objects of the named scene, in creation order.</summary>
        public static GameObject[] SceneRoots(string name) =>
            objects.Where(g => g.transform.parentT == null && !g.asset && !g.destroyed && g.sceneName == name).ToArray();

        /// <summary>A prefab: an object outside every scene that never wakes or updates; Instantiate copies it.
        /// Children parented under it (before adding their components) are part of it.</summary>
        public static GameObject CreateAsset(string name)
        {
            var g = new GameObject(name) { asset = true };
            objects.Remove(g);
            return g;
        }

        /// <summary>Calls a parameterless method by name on every live MonoBehaviour (e.g. "OnApplicationQuit").</summary>
        public static void SendToAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.awoken) Call(mb, message);
        }

        public static void PressKey(KeyCode key) => Input.pending.Add(key);
        public static void PressMouseButton(int button) => Input.pending.Add(KeyCode.Mouse0 + button);
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
        public static void SetAxis(string axis, float value) => Input.axes[axis] = value;
        public static void TypeText(string text) => Input.pendingText += text;

        internal static void QueueDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        static void Flush()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = doomed.Where(d => d.due <= Time.time).ToList();
                if (due.Count == 0) break;
                doomed.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) if (d.obj) d.obj.DestroyNow();
            }
            if (dirty)
            {
                dirty = false;
                behaviours.RemoveAll(b => b.destroyed);
                foreach (var l in loopLists) l.RemoveAll(b => b.destroyed);
                objects.RemoveAll(g => g.destroyed);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100 && pendingStart.Count > 0; guard++)
            {
                Predicate<MonoBehaviour> due = mb => mb.destroyed || mb.isActiveAndEnabled;
                var ready = pendingStart.FindAll(due);
                if (ready.Count == 0) break;
                pendingStart.RemoveAll(due);
                foreach (var mb in ready)
                    if (!mb.destroyed && !mb.started) { mb.started = true; Call(mb, "Start"); }
            }
        }

        static readonly string[] loopMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
        static readonly Dictionary<Type, MethodInfo[]> loops = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Loop(Type t)
        {
            if (!loops.TryGetValue(t, out var m)) loops[t] = m = loopMessages.Select(n => Find(t, n)).ToArray();
            return m;
        }

        // The behaviours that have FixedUpdate, Update, LateUpdate, OnGUI, in order of creation.
        static readonly List<MonoBehaviour>[] loopLists = { new List<MonoBehaviour>(), new List<MonoBehaviour>(), new List<MonoBehaviour>(), new List<MonoBehaviour>() };

        internal static void Add(MonoBehaviour mb)
        {
            mb.loop = Loop(mb.GetType());
            behaviours.Add(mb);
            for (int i = 0; i < loopLists.Length; i++) if (mb.loop[i] != null) loopLists[i].Add(mb);
        }

        static void Broadcast(int message)
        {
            var list = loopLists[message];
            for (int i = 0, n = list.Count; i < n && i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Invoke(mb.loop[message], mb);
            }
        }

        static void RunInvokes()
        {
            foreach (var t in invokes.ToArray())
            {
                if (t.dead || t.due > Time.time || !t.mb.gameObject.activeInHierarchy) continue;
                if (t.rate < 0) { t.dead = true; invokes.Remove(t); }
                else t.due = Math.Max(t.due + t.rate, Time.time + 1e-4f);
                var m = Find(t.mb.GetType(), t.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + t.mb.GetType().Name + "." + t.method + " couldn't be called.");
                else Invoke(m, t.mb);
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type k = type; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            var m = Find(mb.GetType(), message);
            if (m != null) Invoke(m, mb);
        }

        static void Invoke(MethodInfo m, MonoBehaviour mb)
        {
            try
            {
                if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(e);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void StopCoroutines(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)mb && (routine == null || c.routine == routine)) c.done = true;
        }

        static void Resume(Func<object, bool> phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || !phase(co.wait) || (co.frame >= Time.frameCount && !(co.wait is WaitForEndOfFrame))) continue;
                bool ready = co.wait switch
                {
                    WaitForSeconds _ => Time.time >= co.until,
                    CustomYieldInstruction c => !c.keepWaiting,
                    AsyncOperation op => op.isDone,
                    Coroutine child => child.done,
                    _ => true,
                };
                if (ready) Advance(co);
            }
        }

        internal static void Advance(Coroutine co)
        {
            if (co.done) return;
            object y;
            try
            {
                if (!co.routine.MoveNext()) { End(co); return; }
                y = co.routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); End(co); return; }
            co.wait = y;
            co.frame = Time.frameCount;
            if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
            else if (y is Coroutine c && !c.done) c.parent ??= co;
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
            {
                var child = new Coroutine { owner = co.owner, routine = nested, parent = co };
                co.wait = child;
                coroutines.Add(child);
                Advance(child);
            }
        }

        static void End(Coroutine co)
        {
            co.done = true;
            var p = co.parent;
            if (p != null && !p.done && p.wait == co) Advance(p);
        }
    }
}
