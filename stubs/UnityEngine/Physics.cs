// Stand-in for UnityEngine's Physics module (colliders, Rigidbody, raycasts against colliders' own boxes, layers, trigger contacts from overlapping boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        // The physics step runs each frame once there are colliders.
        static Collider() { PlayerLoop.EarlyUpdate += Physics.Step; }

        public bool enabled = true;
        public bool isTrigger;

        // Local box of the shape, centred on the transform; a capsule uses its bounding box.
        internal virtual Vector3 LocalSize => Vector3.one;

        public Bounds bounds => transform.WorldBox(Vector3.zero, LocalSize);

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize => size;
    }

    // Unity's default capsule: radius 0.5 and height 2 along y.
    public class CapsuleCollider : Collider
    {
        internal override Vector3 LocalSize => new Vector3(1, 2, 1);
    }

    // Stand-in: the mesh is art that is not here, so the collider is a unit box, as Collider's default.
    public class MeshCollider : Collider { }

    // Non-kinematic bodies fall under gravity and keep their velocity (no collisions, no rotation).
    public class Rigidbody : Component
    {
        static Rigidbody() { PlayerLoop.EarlyUpdate += Step; }

        bool kinematic;
        public bool isKinematic { get => kinematic; set { kinematic = value; if (value) velocity = Vector3.zero; } }
        public bool useGravity = true;
        public Vector3 velocity;

        // Mass 1.
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
        public void AddTorque(Vector3 torque) { }

        static void Step()
        {
            foreach (Rigidbody r in Object.All(typeof(Rigidbody)))
            {
                if (r.kinematic || !r.gameObject.activeInHierarchy) continue;
                if (r.useGravity) r.velocity += Physics.gravity * Time.deltaTime;
                r.transform.position += r.velocity * Time.deltaTime;
            }
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point;
        public float distance;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody r = rigidbody;
                return r != null ? r.transform : m_Collider.transform;
            }
        }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        int m_Mask;
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        // Stand-in: layer names are project settings; the host names the game's layers.
        public static void SetLayerName(int layer, string name) { names[layer] = name; }

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        // Every enabled collider on an active object whose own (oriented) box the ray enters within maxDistance, nearest first.
        // As in Unity, a collider containing the origin is not hit.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits;
            // UseGlobal follows the project's setting, Unity's default: queries hit triggers.
            bool triggers = qti != QueryTriggerInteraction.Ignore;
            foreach (Collider c in Object.All(typeof(Collider)))
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0 || c.isTrigger && !triggers) continue;
                // The ray in the collider's own space, so a turned box is tested as it stands; t stays the world distance.
                Vector3 o = c.transform.InverseTransformPoint(origin), ld = c.transform.InverseTransformPoint(origin + d) - o;
                Vector3 max = c.LocalSize * 0.5f, min = -max;
                float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Mathf.Abs(ld[i]) < 1e-9f)
                    {
                        miss = o[i] < min[i] || o[i] > max[i];
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / ld[i], t2 = (max[i] - o[i]) / ld[i];
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    tNear = Mathf.Max(tNear, t1);
                    tFar = Mathf.Min(tFar, t2);
                    miss = tNear > tFar;
                }
                if (miss || tNear < 0 || tNear > maxDistance) continue;
                hits.Add(new RaycastHit { m_Collider = c, point = origin + d * tNear, distance = tNear });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Each frame, as Unity's physics step: a collider on a Rigidbody's object and an enabled collider on an active object
        // whose world boxes overlap, one of them a trigger, are in contact. OnTriggerEnter goes to both objects (each gets the
        // other collider) when the contact begins, OnTriggerStay each frame it lasts, OnTriggerExit when the boxes part; a
        // collider that is disabled, deactivated or destroyed leaves its contacts with no exit, as in Unity.
        static List<(Collider mover, Collider zone)> contacts = new List<(Collider, Collider)>();

        static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        internal static bool IsInside(GameObject mover, string zoneName)
        {
            foreach (var (m, z) in contacts)
                if (m != null && z != null && m.gameObject == mover && z.name == zoneName) return true;
            return false;
        }

        internal static void Step()
        {
            var now = new List<(Collider, Collider)>();
            foreach (Rigidbody r in Object.All(typeof(Rigidbody)))
                foreach (Collider m in r.gameObject.GetComponents<Collider>())
                {
                    if (!Live(m)) continue;
                    Bounds box = m.bounds;
                    foreach (Collider z in Object.All(typeof(Collider)))
                        if (z != m && (m.isTrigger || z.isTrigger) && Live(z) && box.Intersects(z.bounds) && !now.Contains((z, m))) now.Add((m, z));
                }
            var was = contacts;
            contacts = now;
            foreach (var p in was)
                if (!now.Contains(p)) Send(p, "OnTriggerExit");
            foreach (var p in now) Send(p, was.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        // To the zone, then the mover, while both still take part (the first handler may switch one off).
        static void Send((Collider mover, Collider zone) p, string message)
        {
            foreach (var (to, other) in new[] { (p.zone, p.mover), (p.mover, p.zone) })
                if (Live(to) && Live(other)) to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
