// Stand-in for the Unity engine (namespaces UnityEngine and UnityEngine.UI): Animator, AudioSource,
// Camera, Renderer, Material, NavMeshAgent, UI.Text and the attributes the game's scripts use. The
// animator only keeps its parameters, the audio source plays nothing and nothing is drawn.
// Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetBool(string name, bool value) => m_Parameters[name] = value;
        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out var v) ? (float)v : 0;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying turns true here and nothing sets it back to false, while Unity's turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = MathF.Tan(fieldOfView * MathF.PI / 360f);
            var local = new Vector3((position.x / Screen.width * 2 - 1) * tan * Screen.width / Screen.height,
                (position.y / Screen.height * 2 - 1) * tan, 1);
            // The ray starts at the camera's position, while Unity's ray starts on the near clip
            // plane.
            return new Ray(transform.position, transform.TransformDirection(local));
        }
    }

    public class Material : Object
    {
        public Color color { get; set; }
    }

    public class Renderer : Behaviour
    {
        [NonSerialized] internal bool m_Visible;

        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    // Walks its object to the destination in a straight line at speed, facing where it goes, and
    // stops stoppingDistance short of it.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3 m_Destination;
        bool m_HasDestination;

        /// <summary>
        /// pathPending is always false and SetDestination always returns true, unlike Unity, which
        /// computes a path on the NavMesh first.
        /// </summary>
        public bool pathPending => false;
        public float remainingDistance { get; private set; }
        public Vector3 desiredVelocity { get; private set; }

        public Vector3 destination
        {
            get => m_Destination;
            set
            {
                m_Destination = value;
                m_HasDestination = true;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Update()
        {
            if (!m_HasDestination)
                return;
            Vector3 to = m_Destination - transform.position;
            to.y = 0;
            float distance = to.magnitude;
            if (distance > 1e-4f)
                transform.eulerAngles = new Vector3(0, MathF.Atan2(to.x, to.z) * 180f / MathF.PI, 0);
            float step = MathF.Min(speed * Time.deltaTime, MathF.Max(0, distance - stoppingDistance));
            desiredVelocity = distance > stoppingDistance ? to.normalized * speed : Vector3.zero;
            transform.position += to.normalized * step;
            remainingDistance = distance - step;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName) => menuItem = itemName;
    }

    // AddComponent adds the required component first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}
