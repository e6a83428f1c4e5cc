// Stand-in for the Unity engine (namespace UnityEngine): Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, written from what the game's scripts call. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Q = System.Numerics.Quaternion;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        string m_Name;

        public virtual string name { get => m_Name; set => m_Name = value; }
        internal virtual bool IsDestroyed => m_Destroyed;

        // Unity's null rules: a destroyed object equals null and is false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed, bNull = b is null || b.IsDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        /// <summary>
        /// Equals here is plain reference identity, so a destroyed object does not Equals null;
        /// Unity's Equals uses the same destroyed-is-null comparison as its == operator.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);
        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;

        /// <summary>
        /// Any string is accepted as a tag here, and FindWithTag just compares strings; Unity
        /// throws when a tag that is not declared in its tag settings is assigned or searched for.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !IsDestroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.ActiveChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Only m_Type0 of each RequireComponent is added in this stub, while Unity also adds
            // the types in m_Type1 and m_Type2.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) is null)
                    AddComponent(r.m_Type0);
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is Behaviour b && Engine.loaded && activeInHierarchy)
                Engine.Wake(b);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        internal override bool IsDestroyed => m_Destroyed || m_GameObject.IsDestroyed;

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public T GetComponentInParent<T>()
        {
            // Inactive GameObjects are searched too in this stub; Unity's GetComponentInParent
            // without includeInactive skips components on inactive GameObjects.
            for (var t = transform; t is not null; t = t.parent)
                if (t.GetComponent(typeof(T)) is Component c)
                    return (T)(object)c;
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            list.AddRange(t.gameObject.components.OfType<T>());
            foreach (var child in t.children)
                Collect(child, list);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool awoken, started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (awoken && gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_Enabled && awoken && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component
    {
        const float Deg = MathF.PI / 180f;
        internal Vector3 m_LocalPosition;
        internal Q m_LocalRotation = Q.Identity;
        Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        internal Q worldRotation => m_Parent is null ? m_LocalRotation : m_Parent.worldRotation * m_LocalRotation;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        /// <summary>
        /// This Transform has no scale, so world position ignores it; in Unity a parent's scale
        /// also stretches the child's local position.
        /// </summary>
        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.position + Apply(m_Parent.worldRotation, m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : Apply(Q.Inverse(m_Parent.worldRotation), value - m_Parent.position);
        }

        public Vector3 localEulerAngles { get => ToEuler(m_LocalRotation); set => m_LocalRotation = FromEuler(value); }

        public Vector3 eulerAngles
        {
            get => ToEuler(worldRotation);
            set => m_LocalRotation = m_Parent is null ? FromEuler(value) : Q.Inverse(m_Parent.worldRotation) * FromEuler(value);
        }

        // Keeps the world position and rotation, as Unity does.
        public Transform parent
        {
            get => m_Parent;
            set
            {
                Vector3 p = position;
                Q r = worldRotation;
                bool was = gameObject.activeInHierarchy;
                m_Parent?.children.Remove(this);
                m_Parent = value;
                value?.children.Add(this);
                position = p;
                m_LocalRotation = value is null ? r : Q.Inverse(value.worldRotation) * r;
                Engine.ActiveChanged(gameObject, was);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 forward => Apply(worldRotation, Vector3.forward);
        public Vector3 right => Apply(worldRotation, Vector3.right);
        public void Rotate(Vector3 eulers) => m_LocalRotation = Q.Normalize(m_LocalRotation * FromEuler(eulers));
        public Vector3 TransformDirection(Vector3 direction) => Apply(worldRotation, direction);
        public Vector3 InverseTransformDirection(Vector3 direction) => Apply(Q.Inverse(worldRotation), direction);

        internal void SetParentKeepLocal(Transform value)
        {
            m_Parent = value;
            value.children.Add(this);
        }

        // Unity's order: z, then x, then y.
        static Q FromEuler(Vector3 e) => Q.CreateFromYawPitchRoll(e.y * Deg, e.x * Deg, e.z * Deg);

        static Vector3 ToEuler(Q q)
        {
            Vector3 f = Apply(q, Vector3.forward), r = Apply(q, Vector3.right), u = Apply(q, Vector3.up);
            float x = MathF.Asin(Math.Clamp(-f.y, -1f, 1f)), y, z;
            if (MathF.Abs(f.y) < 0.9999f)
            {
                y = MathF.Atan2(f.x, f.z);
                z = MathF.Atan2(r.y, u.y);
            }
            else
            {
                y = MathF.Atan2(-r.z, r.x);
                z = 0;
            }
            return new Vector3(Wrap(x), Wrap(y), Wrap(z));
        }

        static float Wrap(float radians)
        {
            float d = radians / Deg % 360f;
            return d < 0 ? d + 360f : d;
        }

        static Vector3 Apply(Q q, Vector3 v)
        {
            var r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), q);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }
}
