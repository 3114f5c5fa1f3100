// Stand-in for the Unity player loop: the live object list, lifecycle messages, coroutines, Invoke, destroy and scene loads, one frame a call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // The scenes in build order, and the host's builder that adds a scene's start components.
        public static List<string> Scenes = new List<string>();
        public static Action<Scene> SceneBuilder;

        // Exceptions thrown by the game's scripts; Unity logs them and goes on, so does this loop.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> enabledCalled = new HashSet<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly Queue<Action> PendingSceneLoads = new Queue<Action>();
        static readonly List<Behaviour> deferred = new List<Behaviour>();
        static bool buildingScene;

        class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static void RegisterScriptableObject(ScriptableObject so) => scriptableObjects.Add(so);
        internal static IEnumerable<GameObject> AllGameObjects() => gameObjects.Where(g => !g.isDestroyed).ToArray();
        internal static IEnumerable<ScriptableObject> LiveScriptableObjects() => scriptableObjects.Where(s => !s.isDestroyed).ToArray();
        internal static void AddOperation(AsyncOperation op) => operations.Add(op);

        // ---- Lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (buildingScene) { deferred.Add(b); return; }
            if (b.gameObject.activeInHierarchy) Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (Object.IsAlive(b) && awoken.Add(b)) CallMessage(b, "Awake", null);
            if (Object.IsAlive(b) && b.enabled && b.gameObject.activeInHierarchy && enabledCalled.Add(b)) CallMessage(b, "OnEnable", null);
        }

        internal static void HierarchyActivationChanged(Behaviour b, bool active)
        {
            if (buildingScene && deferred.Contains(b)) return;
            if (active) Activate(b);
            else Deactivate(b);
        }

        static void Deactivate(Behaviour b)
        {
            if (enabledCalled.Remove(b)) CallMessage(b, "OnDisable", null);
            if (!b.gameObject.activeInHierarchy) StopCoroutines(b as MonoBehaviour, c => true);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy || (buildingScene && deferred.Contains(b))) return;
            if (b.enabled) Activate(b);
            else if (enabledCalled.Remove(b)) CallMessage(b, "OnDisable", null);
        }

        internal static void BuildScene(Scene scene)
        {
            buildingScene = true;
            try { SceneBuilder?.Invoke(scene); }
            finally { buildingScene = false; }
            Behaviour[] list = deferred.ToArray();
            deferred.Clear();
            // Every deferred behaviour gets Awake before any of them gets OnEnable, while during a
            // scene load Unity calls each script's OnEnable right after that script's own Awake.
            foreach (Behaviour b in list)
                if (Object.IsAlive(b) && b.gameObject.activeInHierarchy && awoken.Add(b)) CallMessage(b, "Awake", null);
            foreach (Behaviour b in list)
                if (Object.IsAlive(b) && b.enabled && b.gameObject.activeInHierarchy && enabledCalled.Add(b)) CallMessage(b, "OnEnable", null);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            methodCache[(type, name)] = m;
            return m;
        }

        internal static object CallMethod(Object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        // Calls a lifecycle or SendMessage method; an IEnumerator result runs as a coroutine, as Unity does for Start.
        internal static bool CallMessage(Object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            object result = CallMethod(target, name, arg);
            // Any message method that returns an IEnumerator is run as a coroutine here, Awake and
            // Update included, while Unity does not run Awake or Update as coroutines.
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, name);
            return true;
        }

        // Calls each handler of an engine event; one that throws is logged and the others still run.
        internal static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Report(e.InnerException); }
            }
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- Coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var c = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
            c.Stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.Done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Owner == (object)owner && which(c))
                {
                    c.Done = true;
                    coroutines.Remove(c);
                }
        }

        // Runs the coroutine until its next wait.
        static void Step(Coroutine c)
        {
            c.Waiting = null;
            while (!c.Done)
            {
                if (!Object.IsAlive(c.Owner) || !c.Owner.gameObject.activeInHierarchy) { Finish(c); return; }
                IEnumerator top = c.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(c); return; }
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        c.Waiting = NextFrame;
                        return;
                    case WaitForSeconds w:
                        c.Waiting = w;
                        c.WaitUntilTime = Time.time + w.Seconds;
                        return;
                    case CustomYieldInstruction custom:
                        if (custom.keepWaiting) { c.Waiting = custom; return; }
                        continue;
                    case IEnumerator nested:
                        c.Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.Done) continue;
                        c.Waiting = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.Waiting = op;
                        return;
                    default:
                        c.Waiting = y is WaitForEndOfFrame || y is WaitForFixedUpdate ? y : NextFrame;
                        return;
                }
            }
        }

        static readonly object NextFrame = new object();

        static void Finish(Coroutine c)
        {
            c.Done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.Waiting)
            {
                case WaitForSeconds _: return Time.time >= c.WaitUntilTime;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                default: return c.Waiting == NextFrame || c.Waiting is WaitForEndOfFrame || c.Waiting is WaitForFixedUpdate;
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.Done && phase(c) && Ready(c)) Step(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.Time) continue;
                if (!Object.IsAlive(inv.Owner)) { invokes.Remove(inv); continue; }
                if (inv.Repeat > 0f) inv.Time += inv.Repeat; else invokes.Remove(inv);
                if (inv.Owner.gameObject.activeInHierarchy || inv.Repeat <= 0f) CallMessage(inv.Owner, inv.Method, null);
            }
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (GameObject g in go.Hierarchy().Reverse().ToArray())
                    {
                        foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                        g.isDestroyed = true;
                        gameObjects.Remove(g);
                    }
                    go.transform.DetachFromParent();
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                    break;
                case ScriptableObject so:
                    CallMessage(so, "OnDisable", null);
                    CallMessage(so, "OnDestroy", null);
                    so.isDestroyed = true;
                    scriptableObjects.Remove(so);
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.isDestroyed) return;
            if (c is Behaviour b)
            {
                if (enabledCalled.Remove(b)) CallMessage(b, "OnDisable", null);
                if (awoken.Remove(b)) CallMessage(b, "OnDestroy", null);
                started.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    StopCoroutines(mb, x => true);
                    CancelInvoke(mb, null);
                }
            }
            c.isDestroyed = true;
        }

        // ---- Frames ----
        static float fixedAccumulator;

        public static void RunFrame()
        {
            RunPendingSceneLoads();
            // Each frame advances by the fixed Time.FrameStep, scaled by timeScale and capped at
            // maximumDeltaTime, rather than by measured real time as in Unity. For example, a step
            // of 0.02 with a timeScale of 0.5 adds 0.01 to Time.time, while unscaledTime still
            // gains the full 0.02.
            float dt = Mathf.Min(Time.FrameStep * Time.timeScale, Time.maximumDeltaTime);
            Time.frameCount++;
            Time.unscaledDeltaTime = Time.FrameStep;
            Time.unscaledTime += Time.FrameStep;
            Time.deltaTime = dt;
            Time.time += dt;

            // Start comes before a behaviour's first FixedUpdate, as in Unity.
            ForEachActive(b =>
            {
                if (started.Add(b)) CallMessage(b, "Start", null);
            });
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                float saved = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachActive(b => { if (started.Contains(b)) CallMessage(b, "FixedUpdate", null); });
                foreach (GameObject go in gameObjects.ToArray())
                    if (!go.isDestroyed && go.activeInHierarchy && go.GetComponent(typeof(Rigidbody)) is Rigidbody body) body.Simulate(Time.fixedDeltaTime);
                Physics.SendContacts();
                Time.deltaTime = saved;
                Time.inFixedTimeStep = false;
                ResumeCoroutines(c => c.Waiting is WaitForFixedUpdate);
            }

            ForEachActive(b =>
            {
                if (started.Add(b)) CallMessage(b, "Start", null);
            });
            ForEachActive(b => { if (started.Contains(b)) CallMessage(b, "Update", null); });
            // Navigation agents walk and animators and animations play after the scripts' Update, as in Unity.
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.isDestroyed || !go.activeInHierarchy) continue;
                if (go.GetComponent(typeof(AI.NavMeshAgent)) is AI.NavMeshAgent agent && agent.enabled) agent.Step(Time.deltaTime);
                if (go.GetComponent(typeof(Animator)) is Animator animator && animator.enabled) animator.Step(Time.deltaTime);
                if (go.GetComponent(typeof(Animation)) is Animation animation && animation.enabled) animation.Step();
            }
            RunInvokes();
            ResumeCoroutines(c => !(c.Waiting is WaitForEndOfFrame) && !(c.Waiting is WaitForFixedUpdate));
            foreach (AsyncOperation op in operations.ToArray())
            {
                if (op.isDone) { operations.Remove(op); continue; }
                op.Tick?.Invoke(op);
            }
            ForEachActive(b => { if (started.Contains(b)) CallMessage(b, "LateUpdate", null); });
            ResumeCoroutines(c => c.Waiting is WaitForEndOfFrame);

            foreach (var entry in destroyQueue.ToArray())
                if (Time.time >= entry.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
            RunPendingSceneLoads();
        }

        static void RunPendingSceneLoads()
        {
            while (PendingSceneLoads.Count > 0) PendingSceneLoads.Dequeue()();
        }

        static void ForEachActive(Action<MonoBehaviour> action)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.isDestroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && Object.IsAlive(mb) && mb.enabled && awoken.Contains(mb) && go.activeInHierarchy)
                        action(mb);
            }
        }

        public static void LoadFirstScene()
        {
            SceneManager.LoadScene(Scenes[0]);
            RunPendingSceneLoads();
        }

        // The player quits: OnApplicationQuit on the scripts of the active objects, then PlayerPrefs saved.
        public static void Quit()
        {
            ForEachActive(b => CallMessage(b, "OnApplicationQuit", null));
            PlayerPrefs.Save();
        }

        // Ends every object and clears time, scenes and logs: a fresh player for the next test.
        public static void Reset()
        {
            // An object made while the others end (a singleton an OnDisable asks for) is ended too, so none outlives the reset.
            for (int pass = 0; pass < 10 && gameObjects.Any(g => !g.isDestroyed); pass++)
                foreach (GameObject go in gameObjects.Where(g => !g.isDestroyed && g.transform.parent == null).ToArray()) DestroyNow(go);
            foreach (ScriptableObject so in scriptableObjects.ToArray()) DestroyNow(so);
            gameObjects.Clear();
            scriptableObjects.Clear();
            awoken.Clear();
            started.Clear();
            enabledCalled.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            operations.Clear();
            PendingSceneLoads.Clear();
            deferred.Clear();
            Exceptions.Clear();
            fixedAccumulator = 0f;
            Physics.Reset();
            Time.Reset();
            SceneManager.Reset();
        }
    }
}
