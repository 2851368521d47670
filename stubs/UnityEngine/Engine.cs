// Stand-in for the Unity player loop: the host's control of the engine (scenes, prefabs, frames),
// object lifecycle and messages, trigger physics, Invoke, coroutines, Time and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static string activeScene = "";
        static readonly List<GameObject> assets = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<(string name, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static Dictionary<(int, int), (SphereCollider a, SphereCollider b)> contacts = new Dictionary<(int, int), (SphereCollider, SphereCollider)>();
        static int assetDepth, deferDepth;
        static bool inFrame;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;

        // Every GameObject created while build runs is an inert asset that never gets messages.
        public static GameObject Asset(Func<GameObject> build)
        {
            assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                assetDepth--;
            }
        }

        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.now += Time.fixedDeltaTime;
                objects.RemoveAll(o => o.destroyed);
                components.RemoveAll(c => c.destroyed);
                StartPhase();
                // Trigger messages go out here, before FixedUpdate, whereas Unity sends
                // OnTriggerEnter and OnTriggerExit after FixedUpdate and its physics step.
                StepPhysics();
                // Every frame advances time by exactly one fixed step, so FixedUpdate runs once
                // per frame here; in Unity it may run zero or several times per rendered frame.
                Broadcast("FixedUpdate");
                // No LateUpdate is broadcast in this stub, whereas Unity sends LateUpdate to every
                // enabled behaviour after Update each frame.
                Broadcast("Update");
                RunInvokes();
                RunCoroutines();
                ProcessDestroys();
                ProcessLoads();
                ProcessDestroys();
            }
            finally
            {
                inFrame = false;
            }
        }

        public static void Reset()
        {
            foreach (var go in objects.Concat(assets))
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            components.Clear();
            assets.Clear();
            scenes.Clear();
            prefabs.Clear();
            toDestroy.Clear();
            loads.Clear();
            pending.Clear();
            invokes.Clear();
            coroutines.Clear();
            contacts.Clear();
            assetDepth = deferDepth = 0;
            inFrame = false;
            activeScene = "";
            Resources.ClearCache();
            Time.now = 0;
            Time.frameCount = 0;
            Time.fixedDeltaTime = 0.02f;
            Input.Clear();
            PlayerPrefs.Unload();
            Screen.SetResolution(576, 1024, false);
        }

        // ---- lifecycle ----

        internal static void Created(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                assets.Add(go);
                return;
            }
            objects.Add(go);
            if (deferDepth > 0)
            {
                go.sleeping = true;
                pending.Add(go);
            }
        }

        // Objects created between BeginDefer and the outermost EndDefer wake together at its end.
        internal static void BeginDefer() => deferDepth++;

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
            {
                return;
            }
            var batch = pending.ToArray();
            pending.Clear();
            foreach (var go in batch)
            {
                go.sleeping = false;
            }
            foreach (var go in batch)
            {
                foreach (var c in go.components.ToArray())
                {
                    Sync(c);
                }
            }
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object.
        internal static void Sync(Component c)
        {
            var go = c.gameObject;
            if (c.destroyed || go.destroyed || go.isAsset || go.sleeping)
            {
                return;
            }
            if (go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                if (c.destroyed)
                {
                    return;
                }
            }
            bool active = go.activeInHierarchy;
            bool want = c.awoken && active && c.EnabledFlag;
            if (want != c.onEnabled)
            {
                c.onEnabled = want;
                Send(c, want ? "OnEnable" : "OnDisable");
            }
            if (!active && c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Sync(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                SyncTree(child.gameObject);
            }
        }

        static void StartPhase()
        {
            // Components that become live during Start get their Start in the same phase.
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var c in components.ToArray())
                {
                    if (c is MonoBehaviour && !c.started && c.onEnabled && !c.destroyed && !DestroyPending(c))
                    {
                        c.started = true;
                        any = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        // An object marked for destruction gets no Start, as in Unity.
        static bool DestroyPending(Component c)
        {
            for (var t = c.transform; t != null; t = t.parentT)
            {
                if (toDestroy.Any(o => ReferenceEquals(o, t.gameObject)))
                {
                    return true;
                }
            }
            return toDestroy.Any(o => ReferenceEquals(o, c));
        }

        static void Broadcast(string message)
        {
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour && c.started && c.onEnabled && !c.destroyed)
                {
                    Send(c, message);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (!methods.TryGetValue((type, name, argc), out var m))
            {
                for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
                }
                methods[(type, name, argc)] = m;
            }
            return m;
        }

        // Calls a message by name if the object's type has it; an exception is logged, as Unity does.
        internal static void Send(Object target, string message, params object[] args)
        {
            var m = FindMethod(target.GetType(), message, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                var result = m.Invoke(target, args.Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in " + target.GetType().Name + "." + message + ": " + ((e as TargetInvocationException)?.InnerException ?? e));
            }
        }

        static void SendAll(Component c, string message, Collider other)
        {
            var go = c.gameObject;
            if (c.destroyed || go.destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var comp in go.components.ToArray())
            {
                if (!comp.destroyed)
                {
                    Send(comp, message, other);
                }
            }
        }

        // ---- destruction and scenes ----

        internal static void Destroy(Object obj, bool now)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (!now)
            {
                if (!toDestroy.Any(o => ReferenceEquals(o, obj)))
                {
                    toDestroy.Add(obj);
                }
                return;
            }
            if (obj is GameObject go)
            {
                DestroyObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c.onEnabled)
                {
                    c.onEnabled = false;
                    Send(c, "OnDisable");
                }
                if (c.awoken)
                {
                    Send(c, "OnDestroy");
                }
                Kill(c);
                c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // OnDisable on the whole hierarchy, then OnDestroy, then everything is gone.
        static void DestroyObject(GameObject go)
        {
            var tree = new List<GameObject>();
            void Walk(GameObject g)
            {
                tree.Add(g);
                g.transform.children.ForEach(t => Walk(t.gameObject));
            }
            Walk(go);
            foreach (var c in tree.SelectMany(g => g.components).ToArray())
            {
                if (c.onEnabled && !c.destroyed)
                {
                    c.onEnabled = false;
                    Send(c, "OnDisable");
                }
            }
            foreach (var c in tree.SelectMany(g => g.components).ToArray())
            {
                if (c.awoken && !c.destroyed)
                {
                    Send(c, "OnDestroy");
                }
            }
            go.transform.parentT?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
            go.transform.parentT = null;
            foreach (var g in tree)
            {
                g.destroyed = true;
                g.components.ForEach(Kill);
            }
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
            }
        }

        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in batch)
                {
                    Destroy(o, true);
                }
            }
        }

        // Outside a frame a plain load happens at once; otherwise at the end of the frame.
        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (op == null && !inFrame)
            {
                LoadNow(name);
            }
            else
            {
                loads.Add((name, op));
            }
        }

        static void ProcessLoads()
        {
            while (loads.Count > 0)
            {
                var (name, op) = loads[0];
                loads.RemoveAt(0);
                LoadNow(name);
                if (op != null)
                {
                    // Progress stays 0 until the load runs and then jumps to 1, whereas in Unity
                    // it rises during loading and holds at 0.9 while allowSceneActivation is
                    // false.
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentT is null && !go.keep)
                {
                    DestroyObject(go);
                }
            }
            activeScene = name;
            BeginDefer();
            try
            {
                build();
            }
            finally
            {
                EndDefer();
            }
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                (copy as ScriptableObject)?.Wake();
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            BeginDefer();
            try
            {
                var root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component)
                    {
                        Serializer.CopyFields(pair.Key, pair.Value, map);
                    }
                }
                if (parent is not null)
                {
                    root.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                EndDefer();
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is not Transform)
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(n);
                    map[c] = n;
                }
            }
            foreach (var child in source.transform.children)
            {
                if (!child.destroyed)
                {
                    var t = CopyTree(child.gameObject, map).transform;
                    t.parentT = copy.transform;
                    copy.transform.children.Add(t);
                }
            }
            return copy;
        }

        // ---- physics: sphere triggers ----

        static void StepPhysics()
        {
            // Only sphere colliders take part, and a pair counts as touching when either one is a
            // trigger, with no Rigidbody needed; Unity needs a Rigidbody on one side and also
            // sends OnTriggerStay on each step, which this stub never sends.
            var cols = components.OfType<SphereCollider>()
                .Where(c => !c.destroyed && c.enabled && !c.gameObject.destroyed && c.gameObject.activeInHierarchy)
                .ToList();
            var now = new Dictionary<(int, int), (SphereCollider a, SphereCollider b)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i];
                    var b = cols[j];
                    if ((a.isTrigger || b.isTrigger) && Vector3.Distance(a.WorldCenter, b.WorldCenter) <= a.radius + b.radius)
                    {
                        now[(Math.Min(a.id, b.id), Math.Max(a.id, b.id))] = (a, b);
                    }
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in before)
            {
                if (!now.ContainsKey(pair.Key))
                {
                    SendAll(pair.Value.a, "OnTriggerExit", pair.Value.b);
                    SendAll(pair.Value.b, "OnTriggerExit", pair.Value.a);
                }
            }
            foreach (var pair in now)
            {
                if (!before.ContainsKey(pair.Key))
                {
                    SendAll(pair.Value.a, "OnTriggerEnter", pair.Value.b);
                    SendAll(pair.Value.b, "OnTriggerEnter", pair.Value.a);
                }
            }
        }

        // ---- Invoke and coroutines ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            if (FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.now + delay });
        }

        static void RunInvokes()
        {
            var due = invokes.Where(i => i.due <= Time.now + 1e-6).OrderBy(i => i.due).ToList();
            foreach (var i in due)
            {
                if (invokes.Remove(i) && !i.owner.destroyed)
                {
                    Send(i.owner, i.method);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        // Runs a coroutine to its next yield; a nested IEnumerator runs to completion first.
        static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in coroutine of " + co.owner.GetType().Name + ": " + e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                co.frame = Time.frameCount + 1;
                co.until = 0;
                co.op = null;
                co.wait = null;
                switch (top.Current)
                {
                    case IEnumerator inner:
                        co.stack.Push(inner);
                        continue;
                    case WaitForSeconds w:
                        co.until = Time.now + w.seconds;
                        break;
                    case AsyncOperation op:
                        co.op = op;
                        break;
                    case Coroutine other:
                        co.wait = other;
                        break;
                }
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed)
                {
                    co.done = true;
                    continue;
                }
                if (Time.frameCount >= co.frame && Time.now + 1e-6 >= co.until
                    && (co.op == null || co.op.isDone) && (co.wait == null || co.wait.done))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        internal static double now;

        public static float time => (float)now;

        /// <summary>
        /// This always equals fixedDeltaTime, whereas in Unity deltaTime is the measured, scaled
        /// length of the last frame and equals fixedDeltaTime only inside FixedUpdate.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal double until;
        internal AsyncOperation op;
        internal Coroutine wait;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Asked between frames this loads at once, and inside a frame at the end of that same
        /// frame; Unity's LoadScene does not load immediately but completes in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, null);

        // Done at the end of the frame it is asked in (or the next frame, asked between frames).
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(sceneName, op);
            return op;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
