// Stand-in for the Unity engine's physics (namespace UnityEngine): colliders as axis-aligned boxes,
// Rigidbody, raycasts, and the contacts the player loop turns into trigger and collision messages.
// Bodies do not fall. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Center and size are used as given; Unity's BoxCollider scales them by the Transform's
        /// scale.
        /// </summary>
        Vector3 min => transform.position + center - size * 0.5f;
        Vector3 max => transform.position + center + size * 0.5f;

        internal bool Overlaps(Collider other)
        {
            Vector3 a = min, b = max, c = other.min, d = other.max;
            return a.x < d.x && c.x < b.x && a.y < d.y && c.y < b.y && a.z < d.z && c.z < b.z;
        }

        // A ray that starts inside the box does not hit it, as in Unity.
        internal bool Raycast(Vector3 origin, Vector3 direction, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 lo = min, hi = max;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                        return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }
    }

    public class CharacterController : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collision
    {
        public Collision(Collider collider) => this.collider = collider;

        public Collider collider { get; }
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>
        /// The default layerMask of -1 includes every layer; Unity's default is
        /// Physics.DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = -1)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var go in Engine.objects)
                if (go.activeInHierarchy && (layerMask & 1 << go.layer) != 0)
                    foreach (var c in go.components.OfType<Collider>())
                        if (c.enabled && c.Raycast(origin, direction, out float d) && d <= maxDistance)
                            hits.Add(new RaycastHit { point = origin + direction * d, distance = d, collider = c });
            return hits.ToArray();
        }
    }
}
