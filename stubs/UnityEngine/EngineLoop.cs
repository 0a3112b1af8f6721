// Stand-in for the Unity engine's player loop, which is not available here. Not an engine API: the
// Player and the tests drive it. It keeps the world of objects, calls the engine's message methods
// by name (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), runs
// coroutines and Invoke, loads the scenes and prefabs that the Player registers, and copies objects
// for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const string KeptScene = "DontDestroyOnLoad";
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<string, Func<MonoBehaviour, object>> messages = new Dictionary<string, Func<MonoBehaviour, object>>();
        static int suspend, prefabMode, nextOrder;
        static string building;
        static float fixedTime;

        /// <summary>The scene that the last single load made; new root objects belong to it.</summary>
        public static string ActiveScene { get; private set; } = "";

        /// <summary>Set by Application.Quit; the Player stops its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>A prefab or asset that Resources.Load returns; built once, never woken.</summary>
        public static void RegisterResource(string path, Func<Object> make) { resources[path] = make; }

        /// <summary>Removes every object and all pending work, and sets time and input back.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            loads.Clear();
            loaded.Clear();
            ActiveScene = "";
            QuitRequested = false;
            fixedTime = 0f;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Graphics.calls.Clear();
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float dt)
        {
            Time.Advance(dt);
            Graphics.calls.Clear();
            Input.NextFrame();
            ProcessLoads();
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            fixedTime += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // This loop has no cap: a long dt runs every fixed step it covers, while Unity limits
            // the time fed to a frame's fixed steps with Time.maximumDeltaTime.
            while (fixedTime >= Time.fixedDeltaTime)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = frameDelta;
            Broadcast("Update");
            RunCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is AudioSource s) s.Tick(dt);
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>Runs frames of dt until the given seconds have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1E-05f; t += dt) Step(dt);
        }

        internal static List<GameObject> Objects() { return objects; }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && b.started && !b.destroyed) Send(b, message);
        }

        internal static void Register(GameObject go)
        {
            if (prefabMode > 0)
            {
                go.isPrefab = true;
                return;
            }
            go.order = nextOrder++;
            go.scene = building ?? ActiveScene;
            objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour) InitFields(c, 0);
            if (c.go.isPrefab) return;
            Refresh(c.go);
        }

        /// <summary>Brings Awake, OnEnable and OnDisable up to date with what is active now.</summary>
        internal static void Refresh(GameObject go)
        {
            if (suspend > 0 || go.isPrefab || go.destroyed) return;
            RefreshTree(go);
        }

        static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !(c is Behaviour b)) continue;
                var mb = b as MonoBehaviour;
                if (mb != null && !mb.awoken && go.activeInHierarchy)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                    if (c.destroyed) continue;
                }
                bool shouldLive = go.activeInHierarchy && b.enabled && (mb == null || mb.awoken);
                if (shouldLive != b.live)
                {
                    b.live = shouldLive;
                    if (mb != null) Send(mb, shouldLive ? "OnEnable" : "OnDisable");
                    else b.OnLive(shouldLive);
                }
                if (mb != null && !go.activeInHierarchy) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (!child.destroyed) RefreshTree(child.gameObject);
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            try
            {
                if (arg != null)
                {
                    MethodInfo m = FindMethod(b.GetType(), message, 1);
                    if (m != null) m.Invoke(b, new[] { arg });
                    return;
                }
                Func<MonoBehaviour, object> f = Message(b.GetType(), message);
                if (f != null && f(b) is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == args) return m;
            return null;
        }

        static Func<MonoBehaviour, object> Message(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (messages.TryGetValue(key, out var f)) return f;
            MethodInfo m = FindMethod(type, name, 0);
            if (m != null)
            {
                var p = Expression.Parameter(typeof(MonoBehaviour));
                Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                call = m.ReturnType == typeof(void)
                    ? (Expression)Expression.Block(call, Expression.Constant(null))
                    : Expression.Convert(call, typeof(object));
                f = Expression.Lambda<Func<MonoBehaviour, object>>(call, p).Compile();
            }
            return messages[key] = f;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) c.done = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
            }
            if (c.done) return;
            c.waitFrame = Time.frameCount;
            // Any yielded value other than WaitForSeconds, including a nested coroutine,
            // WaitForEndOfFrame or WaitForFixedUpdate, only waits for the next frame's coroutine
            // pass here; Unity waits until the nested coroutine ends, the frame ends or the next
            // fixed step comes.
            c.waitUntil = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : float.NegativeInfinity;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (Time.frameCount > c.waitFrame && Time.time >= c.waitUntil) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(owner, new KeyValuePair<string, float>(method, Time.time + delay)));
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.Key.destroyed) invokes.Remove(i);
                else if (Time.time >= i.Value.Value)
                {
                    invokes.Remove(i);
                    Send(i.Key, i.Value.Key);
                }
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (o != null && !destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                go.active = false;
                Refresh(go);
                DestroyTree(go);
                if (!(go.transform.parentRef is null)) go.transform.parentRef.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored here; Unity logs an error instead.
                if (c is Transform) return;
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    if (b is MonoBehaviour m) Send(m, "OnDisable");
                    else b.OnLive(false);
                }
                Forget(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) Forget(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m);
                if (m.awoken) Send(m, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static AsyncOperation RequestLoad(string name, SceneManagement.LoadSceneMode mode)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { scene = name, mode = mode };
            loads.Add(op);
            return op;
        }

        static void ProcessLoads()
        {
            while (loads.Count > 0)
            {
                AsyncOperation op = loads[0];
                op.progress = 0.9f;
                if (!op.allowSceneActivation) return;
                loads.RemoveAt(0);
                if (op.mode == SceneManagement.LoadSceneMode.Single)
                {
                    foreach (GameObject go in objects.ToArray())
                        if (go.transform.parent is null && go.scene != KeptScene) DestroyNow(go);
                    ActiveScene = op.scene;
                }
                Build(op.scene, scenes[op.scene]);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        static void Build(string scene, Action build)
        {
            suspend++;
            building = scene;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                suspend--;
                building = null;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null) Refresh(go);
        }

        internal static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object o)) return o;
            if (!resources.TryGetValue(path, out var make)) return null;
            prefabMode++;
            try { o = make(); }
            finally { prefabMode--; }
            return loaded[path] = o;
        }

        /// <summary>
        /// Copies a whole hierarchy and its components' fields, pointing references into the copied
        /// hierarchy at the copies, as Instantiate does.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Material mat) return new Material(mat);
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            suspend++;
            GameObject copy;
            try
            {
                copy = CopyTree(root, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                copy.name = root.name + "(Clone)";
                if (!(parent is null)) copy.transform.SetParent(parent, false);
            }
            finally { suspend--; }
            Refresh(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component d = dst.AddComponent(c.GetType());
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map, pairs);
                cc.transform.parentRef = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in list) n.Add(CopyValue(e, map));
                return n;
            }
            // An instance of a class without Serializable, like a delegate, is shared by the
            // original and the copy here, while Unity does not serialize such fields, so its copy
            // keeps whatever its own construction gave them.
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
            object copy = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }

        /// <summary>
        /// Gives serialized fields the values the engine's serializer gives them: empty strings,
        /// arrays and lists, and a new instance of each serializable class.
        /// </summary>
        static void InitFields(object obj, int depth)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) continue;
                    else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ||
                             (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null))
                        v = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (!t.IsValueType && !(v is string) && !(v is IEnumerable) && !(v is Object) && t.IsDefined(typeof(SerializableAttribute), false))
                    InitFields(v, depth + 1);
            }
        }
    }
}
