// Stand-in for the Unity engine (namespace UnityEngine): the player loop that sends the scripts'
// messages in Unity's order, Instantiate and Destroy, and Time, Random, Debug, Screen and Input.
// Engine is the host's side of it: a host builds a scene, calls Load, then Frame. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool loaded { get; private set; }

        // Empties the scene, for a new one.
        public static void Reset()
        {
            objects.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            contacts.Clear();
            loaded = false;
            Time.frameCount = 0;
            Time.time = 0;
            // The seed is 0 on each reset, so runs repeat the same random sequence, while Unity's
            // seed differs from run to run.
            Random.Seed(0);
            Input.touches = new Touch[0];
        }

        // The scene is loaded: Awake and OnEnable of every active object, before any Start.
        public static void Load()
        {
            loaded = true;
            foreach (var root in objects.Where(g => g.transform.parent is null).ToArray())
                Switch(root.transform, true);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)MathF.Round(seconds / Time.deltaTime); i > 0; i--)
                Frame();
        }

        // One frame: Start, FixedUpdate, physics events, Update, due Invokes, LateUpdate, then the
        // renderers' visibility and the objects destroyed during the frame.
        public static void Frame()
        {
            // Time advances by exactly 0.02 per frame, so frame 50 has time 1.0, while Unity
            // measures real elapsed time.
            Time.time = Time.frameCount * Time.deltaTime;
            Phase(null);
            // FixedUpdate runs exactly once per frame, while Unity runs it zero or more times
            // depending on elapsed time.
            Phase("FixedUpdate");
            Contacts();
            Phase("Update");
            foreach (var i in invokes.Where(i => i.time <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(i);
                if (i.target != null)
                    Send(i.target, i.method);
            }
            Phase("LateUpdate");
            Visibility();
            foreach (var o in destroyQueue.ToArray())
                DestroyNow(o);
            destroyQueue.Clear();
            Time.frameCount++;
        }

        static void Phase(string message)
        {
            foreach (var go in objects.ToArray())
                foreach (var b in go.components.OfType<Behaviour>().ToArray())
                {
                    if (!b.isActiveAndEnabled)
                        continue;
                    if (!b.started)
                    {
                        b.started = true;
                        Send(b, "Start");
                        if (!b.isActiveAndEnabled)
                            continue;
                    }
                    if (message != null)
                        Send(b, message);
                }
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy)
                Send(b, "OnEnable");
        }

        // Sends Awake and OnEnable, or OnDisable, through the part of the tree that was switched.
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (loaded && was != go.activeInHierarchy)
                Switch(go.transform, !was);
        }

        static void Switch(Transform t, bool on)
        {
            if (!t.gameObject.activeSelf)
                return;
            foreach (var b in t.gameObject.components.OfType<Behaviour>().ToArray())
                if (on)
                    Wake(b);
                else if (b.enabled && b.awoken)
                    Send(b, "OnDisable");
            foreach (var child in t.children.ToArray())
                Switch(child, on);
        }

        // A message is found by name on the most derived class that has it, private ones included.
        internal static void Send(Behaviour b, string message, object arg = null)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(Object); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        internal static void SendToObject(GameObject go, string message, object arg, bool evenDisabled = false)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
                if (go.activeInHierarchy && b.awoken && (evenDisabled || b.enabled))
                    Send(b, message, arg);
        }

        // OnTriggerEnter or OnCollisionEnter when two enabled colliders start to overlap.
        static void Contacts()
        {
            // Only enter messages are sent: no Stay or Exit for triggers or collisions, unlike
            // Unity.
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra is not null && ra == rb) || !a.Overlaps(b))
                        continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b)))
                        continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Notify(a, "OnTriggerEnter", b);
                        Notify(b, "OnTriggerEnter", a);
                    }
                    else if (ra is not null || rb is not null)
                    {
                        Notify(a, "OnCollisionEnter", new Collision(b));
                        Notify(b, "OnCollisionEnter", new Collision(a));
                    }
                }
            contacts = now;
        }

        static void Notify(Collider c, string message, object arg)
        {
            SendToObject(c.gameObject, message, arg);
            var body = c.attachedRigidbody;
            if (body is not null && body.gameObject != c.gameObject)
                SendToObject(body.gameObject, message, arg);
        }

        // A renderer is visible while it is in front of an enabled camera. Unity sends these two
        // messages to disabled scripts too.
        static void Visibility()
        {
            var cameras = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled).ToList();
            foreach (var go in objects.ToArray())
                foreach (var r in go.components.OfType<Renderer>().ToArray())
                {
                    // Any renderer in front of an enabled camera counts as seen, with no frustum
                    // or occlusion test as in Unity.
                    bool seen = r.enabled && go.activeInHierarchy &&
                        cameras.Any(c => Vector3.Dot(c.transform.forward, r.transform.position - c.transform.position) > 0);
                    if (seen == r.m_Visible)
                        continue;
                    r.m_Visible = seen;
                    if (go.activeInHierarchy)
                        SendToObject(go, seen ? "OnBecameVisible" : "OnBecameInvisible", null, true);
                }
        }

        static void DestroyNow(Object o)
        {
            if (o.IsDestroyed)
                return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy)
                    Switch(go.transform, false);
                go.transform.parent?.children.Remove(go.transform);
                MarkDestroyed(go.transform);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.isActiveAndEnabled)
                    Send(b, "OnDisable");
                c.m_Destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void MarkDestroyed(Transform t)
        {
            t.gameObject.m_Destroyed = true;
            objects.Remove(t.gameObject);
            foreach (var child in t.children)
                MarkDestroyed(child);
        }

        // Instantiate: a deep copy of the tree. The serialized fields are copied, references into
        // the tree point at the copies, and [Serializable] plain classes are copied, not shared.
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(original.transform, null, map);
            root.name = original.name + "(Clone)";
            root.transform.position = original.transform.position;
            root.transform.eulerAngles = original.transform.eulerAngles;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && pair.Key is not Transform)
                    CopyFields(pair.Key, pair.Value, map);
            if (loaded && root.activeInHierarchy)
                Switch(root.transform, true);
            return root;
        }

        static GameObject CopyTree(Transform t, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(t.name) { tag = t.tag, layer = t.gameObject.layer, m_Active = t.gameObject.activeSelf };
            map[t.gameObject] = go;
            map[t] = go.transform;
            go.transform.m_LocalPosition = t.m_LocalPosition;
            go.transform.m_LocalRotation = t.m_LocalRotation;
            if (parent is not null)
                go.transform.SetParentKeepLocal(parent);
            foreach (var c in t.gameObject.components.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in t.children)
                CopyTree(child, go.transform, map);
            return go;
        }

        // The game's public fields, and all the engine's own state but what it marks [NonSerialized].
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || t.Assembly == typeof(Object).Assembly))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
            }
            var type = value.GetType();
            if (!type.IsClass || type == typeof(string) || value is Delegate || !type.IsDefined(typeof(SerializableAttribute), false))
                return value;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed step, while Unity's deltaTime varies from frame to frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random(0);

        internal static void Seed(int seed) => s_Random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, not to Unity's log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, while Unity's Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    // The host sets the touches for a frame.
    public static class Input
    {
        /// <summary>
        /// Settable here, while Unity's Input.touches is read-only and filled by the device.
        /// </summary>
        public static Touch[] touches { get; set; } = new Touch[0];
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
