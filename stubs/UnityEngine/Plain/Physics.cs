// Stand-in for the UnityEngine engine: colliders and scene queries. Nothing is simulated; rays and
// sphere casts are tested against the enabled BoxCollider and SphereCollider shapes in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        // Distance along the (normalized) ray to the shape grown by radius, or false.
        internal virtual bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 normal) { t = 0; normal = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        public override Bounds bounds => Physics.WorldBox(transform, center, size);

        internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t, out Vector3 normal)
        {
            // The ray is taken into the box's local space, where the box is axis-aligned; points
            // along it map linearly, so the hit parameter is the same in world space.
            Transform tr = transform;
            Vector3 lo = tr.InverseTransformPoint(o), ld = tr.InverseTransformPoint(o + d) - lo;
            Vector3 sc = tr.lossyScale, e = size * 0.5f;
            float[] O = { lo.x - center.x, lo.y - center.y, lo.z - center.z }, D = { ld.x, ld.y, ld.z };
            // Adding the radius to each half-extent grows a box, not the rounded shape a sphere
            // sweeps, so sphere casts near edges and corners can hit where Unity's miss, or hit
            // sooner.
            float[] E = { e.x + Div(radius, sc.x), e.y + Div(radius, sc.y), e.z + Div(radius, sc.z) };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            normal = Vector3.zero; t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(D[i]) < 1e-9f)
                {
                    if (O[i] < -E[i] || O[i] > E[i]) return false;
                    continue;
                }
                float a = (-E[i] - O[i]) / D[i], b = (E[i] - O[i]) / D[i], s = -1;
                if (a > b) { (a, b) = (b, a); s = 1; }
                if (a > tmin) { tmin = a; axis = i; sign = s; }
                if (b < tmax) tmax = b;
            }
            if (tmax < tmin || tmax < 0) return false;
            // Starting inside counts as a hit at distance 0 with the normal against the sweep, as
            // in Unity's SphereCastAll, while Unity's raycasts skip colliders that contain their
            // origin.
            if (tmin < 0) { normal = -d; return true; }
            t = tmin;
            normal = tr.TransformDirection(new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0)).normalized;
            return true;
        }
        static float Div(float r, float s) => s == 0 ? 0 : r / Mathf.Abs(s);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2));

        internal override bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            float R = WorldRadius + r;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - R * R;
            normal = Vector3.zero; t = 0;
            if (q > 0 && b > 0) return false;
            float disc = b * b - q;
            if (disc < 0) return false;
            // Starting inside also hits at 0, but the normal points from the centre toward the
            // origin, not against the sweep as Unity's SphereCastAll gives it.
            t = Mathf.Max(0, -b - Mathf.Sqrt(disc));
            normal = (o + d * t - c).normalized;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool autoSimulation = true, queriesHitTriggers = true;

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Vector3 min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return hits;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (!triggers && c.isTrigger) || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.Cast(origin, d, radius, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0, maxDistance, layerMask, q).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, q);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, maxDistance, layerMask, q).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = Cast(origin, direction, 0, maxDistance, layerMask, q);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, q);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, q);
    }
}

namespace UnityEngine.AI
{
    // Named by `using UnityEngine.AI;` in src/; no member is called.
    public class NavMeshAgent : Behaviour { }
}
