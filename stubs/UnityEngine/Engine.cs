// Stand-in for the Unity engine's player loop. Not part of the engine's API: this is the part a host program
// drives. It keeps the scene's objects, loads scenes from builders the host registers, wakes objects as a scene
// file would (Awake after wiring, Start before the first Update), runs one frame at a time (FixedUpdate with the
// physics step, Update, Invoke, coroutines, LateUpdate, OnGUI, deferred Destroy), delivers messages by name
// through reflection and writes every visible change (and each copy made of a prefab) as a line on its output, led
// by the game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 30f;
        public static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
        public static TextWriter Out = Console.Out;
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "data");
        public static int LoadedLevel { get; private set; }
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        internal static string PendingClick;

        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<GameObject> assets = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>> invokes = new List<KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>>();
        static readonly List<Tuple<MonoBehaviour, IEnumerator, int>> coroutines = new List<Tuple<MonoBehaviour, IEnumerator, int>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static HashSet<Tuple<Collider, Collider>> overlaps = new HashSet<Tuple<Collider, Collider>>();
        static bool building, buildingPrefab;
        static int pendingLevel = -1, frame;
        static float fixedAccumulator;

        /// <summary>Forgets every scene, prefab, object and timer, and points persistentDataPath at a folder.</summary>
        public static void Reset(string dataPath)
        {
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            DataPath = dataPath;
            Directory.CreateDirectory(dataPath);
            scenes.Clear(); Prefabs.Clear(); objects.Clear(); assets.Clear(); toDestroy.Clear();
            invokes.Clear(); coroutines.Clear(); overlaps.Clear();
            building = buildingPrefab = false;
            pendingLevel = -1; frame = 0; fixedAccumulator = 0f; LoadedLevel = -1; PendingClick = null;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            Input.acceleration = Vector3.zero;
            PlayerPrefs.Forget();
        }

        public static void RegisterScene(int index, Action builder) { scenes[index] = builder; }

        /// <summary>Builds a prefab: its objects are assets, outside every scene, until instantiated.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            buildingPrefab = true;
            try { Prefabs[path] = build(); } finally { buildingPrefab = false; }
        }

        public static void Print(string line)
        { Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,7:0.00} {1}", Time.time, line)); }

        public static void Click(string label) { PendingClick = label; }

        internal static void RequestLevel(int index) { pendingLevel = index; }

        /// <summary>Destroys the current scene's objects, then builds scene <paramref name="index"/> and wakes it.</summary>
        public static void LoadLevel(int index)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null)) Kill(go);
            FlushDestroyed();
            objects.Clear(); invokes.Clear(); coroutines.Clear(); overlaps.Clear();
            Action builder;
            if (!scenes.TryGetValue(index, out builder)) { Print("error: no scene " + index); return; }
            LoadedLevel = index;
            Print("load " + index);
            building = true;
            try { builder(); } finally { building = false; }
            foreach (GameObject go in objects.ToArray()) Wake(go);
        }

        public static void Frame()
        {
            frame++;
            Time.realtimeSinceStartup += Step;
            // Every frame is exactly Step (1/30 s) times timeScale, unlike Unity, where frame time
            // varies. With fixedDeltaTime 0.02, FixedUpdate runs once, twice, twice in turn, which
            // gives five physics steps every three frames.
            float dt = Step * Time.timeScale;
            Time.deltaTime = dt;
            Time.time += dt;
            RunStarts();
            fixedAccumulator += dt;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                PhysicsStep(Time.fixedDeltaTime);
            }
            Time.deltaTime = dt;
            RunStarts();
            SendAll("Update");
            RunInvokes();
            RunCoroutines();
            SendAll("LateUpdate");
            // OnGUI is called once a frame with no GUI event, unlike Unity, which calls it once
            // for each event such as layout, repaint or input.
            SendAll("OnGUI");
            PendingClick = null;
            FlushDestroyed();
            if (pendingLevel >= 0) { int level = pendingLevel; pendingLevel = -1; LoadLevel(level); }
        }

        /// <summary>Runs frames of <see cref="Step"/> real seconds until <paramref name="seconds"/> have passed.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--) Frame();
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            go.isAsset = buildingPrefab;
            (buildingPrefab ? assets : objects).Add(go);
        }

        internal static IEnumerable<Transform> Roots()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null)) yield return go.transform;
        }

        internal static IEnumerable<Component> Components(Type type, bool includingAssets)
        {
            List<GameObject> all = new List<GameObject>(objects);
            if (includingAssets) all.AddRange(assets);
            // An object counts as active by its own flag alone, unlike Unity, where an object
            // under an inactive parent is inactive too.
            foreach (GameObject go in all)
                if (!go.destroyed && (go.ownActive || includingAssets))
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        internal static Object[] ToArray(Type type, IEnumerable<Component> found)
        {
            List<Component> list = new List<Component>(found);
            Array array = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
            return (Object[])array;
        }

        internal static void SetActive(GameObject go, bool state)
        {
            go.ownActive = state;
            if (state) Wake(go);
        }

        /// <summary>Awake for the components of an active scene object that have not had it yet.</summary>
        internal static void Wake(GameObject go)
        {
            if (building || go.isAsset || go.destroyed || !go.ownActive) return;
            foreach (Component c in go.components.ToArray())
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake", null, false);
                }
        }

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (ReferenceEquals(source, null)) { Debug.LogError("Instantiate: nothing to copy"); return null; }
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, copies);
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in copies)
                if (pair.Value is Component c && !(c is Transform)) Rewire(c, copies);
            Print(string.Format(CultureInfo.InvariantCulture, "instantiate {0} at ({1:0.##}, {2:0.##})", source.name, position.x, position.y));
            foreach (Transform t in copy.transform.Subtree()) Wake(t.gameObject);
            return original is GameObject ? copy : copies[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject go = new GameObject(source.name) { ownActive = source.ownActive, tag = source.tag };
            copies[source] = go;
            copies[source.transform] = go.transform;
            if (!ReferenceEquals(parent, null)) { go.transform.parent = parent; }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            // MemberwiseClone shares every reference field with the original: lists, class
            // instances and arrays that do not hold Objects. Unity instead gives the copy its own
            // serialized values.
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)clone.Invoke(c, null);
                n.gameObject = go; n.awoken = n.started = n.isAsset = false;
                go.components.Add(n);
                copies[c] = n;
            }
            foreach (Transform child in source.transform.children.ToArray()) Copy(child.gameObject, go.transform, copies);
            return go;
        }

        /// <summary>References into the copied hierarchy are pointed at the copies, as the engine does.</summary>
        static void Rewire(Component c, Dictionary<Object, Object> copies)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    Object copied;
                    if (value is Object o && copies.TryGetValue(o, out copied)) f.SetValue(c, copied);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array fresh = (Array)array.Clone();
                        for (int i = 0; i < fresh.Length; i++)
                            if (fresh.GetValue(i) is Object e && copies.TryGetValue(e, out copied)) fresh.SetValue(copied, i);
                        f.SetValue(c, fresh);
                    }
                }
        }

        internal static void Destroy(Object o, bool immediate)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (immediate) Kill(o); else toDestroy.Add(o);
        }

        static void FlushDestroyed()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                Kill(o);
            }
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c && !(c is Transform))
            {
                if (c.awoken) Call(c, "OnDestroy", null, false);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject go = o as GameObject ?? ((Component)o).gameObject;
            List<Transform> subtree = new List<Transform>(go.transform.Subtree());
            foreach (Transform t in subtree)
                foreach (Component part in t.gameObject.components.ToArray())
                    if (part.awoken && !part.destroyed) Call(part, "OnDestroy", null, false);
            foreach (Transform t in subtree)
            {
                foreach (Component part in t.gameObject.components) part.destroyed = true;
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            if (!ReferenceEquals(go.transform.parent, null)) go.transform.parent.children.Remove(go.transform);
        }

        // ---- messages ----

        static MethodInfo Find(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters) { found = m; break; }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message on one component; false when it has no such method.</summary>
        static bool Call(Component c, string name, object value, bool withValue)
        {
            if (!(c is MonoBehaviour)) return false;
            MethodInfo m = withValue ? Find(c.GetType(), name, 1) ?? Find(c.GetType(), name, 0) : Find(c.GetType(), name, 0);
            if (m == null) return false;
            object result;
            try { result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return true;
            }
            if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            return true;
        }

        /// <summary>As the engine does: a script's exception is logged and the other scripts carry on.</summary>
        static void LogException(Exception e)
        {
            string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            Print("exception: " + e.GetType().Name + ": " + e.Message + " " + at);
        }

        static bool Resume(IEnumerator routine)
        {
            try { return routine.MoveNext(); }
            catch (Exception e) { LogException(e); return false; }
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            if (go.destroyed || !go.ownActive) return false;
            foreach (Component c in go.components.ToArray())
                if (!c.destroyed) received |= Call(c, name, value, true);
            return received;
        }

        static void SendAll(string name)
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabled && mb.started && !mb.destroyed && go.ownActive && !go.destroyed)
                        Call(c, name, null, false);
        }

        static void RunStarts()
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.started && mb.enabled && go.ownActive && !mb.destroyed && !go.destroyed)
                    {
                        mb.started = true;
                        Call(mb, "Start", null, false);
                    }
        }

        internal static void AddInvoke(MonoBehaviour target, string name, float time)
        { invokes.Add(new KeyValuePair<MonoBehaviour, KeyValuePair<string, float>>(target, new KeyValuePair<string, float>(name, time))); }

        internal static void CancelInvoke(MonoBehaviour target, string name)
        { invokes.RemoveAll(i => ReferenceEquals(i.Key, target) && i.Value.Key == name); }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.Key.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.Value.Value || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!Call(i.Key, i.Value.Key, null, false)) Debug.LogError("Invoke: no method " + i.Value.Key);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Resume(routine)) coroutines.Add(Tuple.Create(owner, routine, frame));
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.Item1.destroyed || !co.Item1.gameObject.ownActive) { coroutines.Remove(co); continue; }
                if (co.Item3 == frame) continue;
                // The value a routine yields is never read, and each routine simply resumes on the
                // next frame. Unity instead honours waits such as WaitForSeconds.
                if (!Resume(co.Item2)) coroutines.Remove(co);
            }
        }

        // ---- physics ----

        static void PhysicsStep(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Component c in Components(typeof(Rigidbody), false)) bodies.Add((Rigidbody)c);
            foreach (Rigidbody rb in bodies)
            {
                if (rb.useGravity) rb.velocity += Gravity * dt;
                // Bodies only fall and move by velocity. Unlike Unity, there is no drag and solid
                // colliders do not stop them.
                rb.transform.position += rb.velocity * dt;
            }
            List<Collider> triggers = new List<Collider>();
            foreach (Component c in Components(typeof(Collider), false))
                if (((Collider)c).isTrigger && ((Collider)c).enabled) triggers.Add((Collider)c);
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            foreach (Rigidbody rb in bodies)
            {
                // Only the body's first collider is tested. Unity also tests the body's other
                // colliders and those on its children.
                Collider body = rb.GetComponent<Collider>();
                if (ReferenceEquals(body, null) || !body.enabled) continue;
                foreach (Collider trigger in triggers)
                {
                    if (ReferenceEquals(trigger.gameObject, rb.gameObject) || trigger.destroyed || !body.Overlaps(trigger)) continue;
                    Tuple<Collider, Collider> pair = Tuple.Create(trigger, body);
                    now.Add(pair);
                    if (overlaps.Contains(pair)) continue;
                    // Only OnTriggerEnter is sent, once when a pair starts to overlap. Unlike
                    // Unity, no OnTriggerStay or OnTriggerExit follows.
                    Send(trigger.gameObject, "OnTriggerEnter", body);
                    Send(rb.gameObject, "OnTriggerEnter", trigger);
                }
            }
            overlaps = now;
        }
    }
}
