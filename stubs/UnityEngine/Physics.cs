// Engine stand-in (UnityEngine): colliders and Physics.OverlapCapsule over the active objects of loaded scenes.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A collider type with no override of its own returns float.MaxValue here, so
        /// OverlapCapsule never reports it, while in Unity any enabled collider within range is
        /// found.
        /// </summary>
        internal virtual float Distance(Vector3 a, Vector3 b, float limit) => float.MaxValue;
    }

    // A box in local space (center, size), turned and scaled with its transform.
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        Vector3 ClosestPoint(Vector3 p)
        {
            var l = transform.InverseTransformPoint(p);
            for (int i = 0; i < 3; i++) l = Set(l, i, Mathf.Clamp(Get(l, i), Get(center, i) - Get(size, i) / 2, Get(center, i) + Get(size, i) / 2));
            return transform.TransformPoint(l);
        }
        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static Vector3 Set(Vector3 v, int i, float f) { if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f; return v; }
        internal override float Distance(Vector3 a, Vector3 b, float limit)
        {
            var c = transform.TransformPoint(center);
            var ab = b - a;
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(c - a, ab) / ab.sqrMagnitude) : 0;
            float lower = (a + ab * t - c).magnitude - Vector3.Scale(size * 0.5f, transform.lossyScale).magnitude;
            if (lower > limit) return lower;
            // The distance to a convex box is convex along the segment: ternary search.
            float lo = 0, hi = 1;
            float D(float s) { var p = Vector3.LerpUnclamped(a, b, s); return (ClosestPoint(p) - p).magnitude; }
            for (int i = 0; i < 60 && hi - lo > 1e-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (D(m1) <= D(m2)) hi = m2; else lo = m1;
            }
            return D((lo + hi) / 2);
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            var res = new List<Collider>();
            foreach (var g in Engine.SceneObjects(true))
                if ((layerMask & (1 << g.layer)) != 0)
                    foreach (var c in g.components)
                        if (c is Collider col && col.enabled && col.Distance(point0, point1, radius) <= radius) res.Add(col);
            return res.ToArray();
        }
    }
}
