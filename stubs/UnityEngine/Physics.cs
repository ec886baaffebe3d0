// Engine stand-in (UnityEngine): colliders and the overlap queries over the active objects of loaded scenes.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal virtual float Distance(Vector3 a, Vector3 b, float limit) => float.MaxValue;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public virtual Vector3 ClosestPoint(Vector3 p) => transform.position;

        // Distance from the segment ab to the nearest point of a convex shape, by ternary search along the segment.
        internal static float SegmentMin(Vector3 a, Vector3 b, Func<Vector3, float> dist)
        {
            float lo = 0, hi = 1;
            for (int i = 0; i < 60 && hi - lo > 1e-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (dist(Vector3.LerpUnclamped(a, b, m1)) <= dist(Vector3.LerpUnclamped(a, b, m2))) hi = m2; else lo = m1;
            }
            return dist(Vector3.LerpUnclamped(a, b, (lo + hi) / 2));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p);
            var h = size * 0.5f;
            l = Vector3.Min(Vector3.Max(l, center - h), center + h);
            return transform.TransformPoint(l);
        }
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                var h = size * 0.5f;
                for (int i = 0; i < 8; i++) b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }
        internal override float Distance(Vector3 a, Vector3 b, float limit)
        {
            var c = transform.TransformPoint(center);
            var ab = b - a;
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(c - a, ab) / ab.sqrMagnitude) : 0;
            float lower = (a + ab * t - c).magnitude - Vector3.Scale(size * 0.5f, transform.lossyScale).magnitude;
            if (lower > limit) return lower;
            return SegmentMin(a, b, p => (ClosestPoint(p) - p).magnitude);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2);
        public override Vector3 ClosestPoint(Vector3 p) { var c = transform.TransformPoint(center); var d = p - c; return d.magnitude <= WorldRadius ? p : c + d.normalized * WorldRadius; }
        internal override float Distance(Vector3 a, Vector3 b, float limit)
        {
            var c = transform.TransformPoint(center); var ab = b - a;
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(c - a, ab) / ab.sqrMagnitude) : 0;
            return Math.Max(0, (a + ab * t - c).magnitude - WorldRadius);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override float Distance(Vector3 a, Vector3 b, float limit)
        {
            var axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float half = Math.Max(0, height / 2 - radius);
            Vector3 p0 = transform.TransformPoint(center - axis * half), p1 = transform.TransformPoint(center + axis * half);
            var s = transform.lossyScale; float r = radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return Math.Max(0, SegmentMin(a, b, p => { var d = p1 - p0; float t = d.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(p - p0, d) / d.sqrMagnitude) : 0; return (p0 + d * t - p).magnitude; }) - r);
        }
    }

    public class MeshCollider : BoxCollider { public Mesh sharedMesh; public bool convex; }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 f) { velocity += f / mass * Time.fixedDeltaTime; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (var g in Engine.SceneObjects(true))
                if ((layerMask & (1 << g.layer)) != 0)
                    foreach (var c in g.components) if (c is Collider col && col.enabled) yield return col;
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var res = new List<Collider>();
            foreach (var c in Colliders(layerMask)) if (c.Distance(point0, point1, radius) <= radius) res.Add(c);
            return res.ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => OverlapCapsule(position, position, radius, layerMask, q);
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) => OverlapSphere(position, radius, layerMask).Length > 0;
        public static bool CheckCapsule(Vector3 a, Vector3 b, float radius, int layerMask = DefaultRaycastLayers) => OverlapCapsule(a, b, radius, layerMask).Length > 0;

        // Nearest collider along the ray: approached by stepping, enough for a stand-in.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = default;
            direction = direction.normalized;
            float len = float.IsInfinity(maxDistance) ? 1000f : maxDistance;
            Collider best = null; float bestD = float.MaxValue;
            foreach (var c in Colliders(layerMask))
            {
                if (c.Distance(origin, origin + direction * len, 1e-3f) > 1e-3f) continue;
                float lo = 0, hi = len;
                for (int i = 0; i < 40; i++) { float m = (lo + hi) / 2; if (c.Distance(origin, origin + direction * m, 1e-3f) <= 1e-3f) hi = m; else lo = m; }
                if (hi < bestD) { bestD = hi; best = c; }
            }
            if (best == null) return false;
            hit = new RaycastHit { collider = best, distance = bestD, point = origin + direction * bestD, normal = -direction };
            return true;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
    }
}
