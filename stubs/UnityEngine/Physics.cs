// Stand-in for UnityEngine's 2D physics queries: box, circle and polygon colliders placed by their
// transform, LayerMask, Physics2D.GetRayIntersectionNonAlloc and Collider2D.Cast with a zero
// direction (the colliders overlapping it). No simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "DreamLayer" };
        [SerializeField] private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        /// <summary>
        /// Only names in the fixed table resolve; any other name gives -1, while Unity reads the
        /// project's layer settings.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    [Serializable]
    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;
        public bool useTriggers;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 _offset;
        [SerializeField] private bool _isTrigger;
        public Vector2 offset { get => _offset; set => _offset = value; }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }

        public Vector2 Center => transform.TransformPoint(offset);

        public abstract Bounds bounds { get; }

        public abstract bool OverlapPoint(Vector2 point);

        /// <summary>
        /// Unity sweeps the shape along direction up to distance, but this stub ignores both, and
        /// useTriggers too. It returns the colliders whose axis-aligned bounds overlap this one's
        /// at its current place.
        /// </summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            var b = bounds;
            var found = Physics2D.Active()
                .Where(c => c != this && (!contactFilter.useLayerMask || (contactFilter.layerMask & 1 << c.gameObject.layer) != 0))
                .Where(c => Overlaps(b, c.bounds))
                .ToList();
            return Physics2D.Fill(found, results);
        }

        private static bool Overlaps(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;
        public Vector2 size { get => _size; set => _size = value; }

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(Center, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 local = transform.InverseTransformPoint(point);
            local -= offset;
            return Mathf.Abs(local.x) <= size.x / 2 && Mathf.Abs(local.y) <= size.y / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float _radius = 0.5f;
        public float radius { get => _radius; set => _radius = value; }
        private float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));
        public override Bounds bounds => new Bounds(Center, new Vector3(WorldRadius * 2, WorldRadius * 2, 0));
        public override bool OverlapPoint(Vector2 point) => Vector2.Distance(point, Center) <= WorldRadius;
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] _points = new Vector2[0];
        public Vector2[] points { get => _points; set => _points = value; }

        private Vector2[] WorldPoints => points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();

        public override Bounds bounds
        {
            get
            {
                var w = WorldPoints;
                if (w.Length == 0) return new Bounds(Center, Vector3.zero);
                var min = new Vector2(w.Min(p => p.x), w.Min(p => p.y));
                var max = new Vector2(w.Max(p => p.x), w.Max(p => p.y));
                return new Bounds((min + max) / 2, max - min);
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var w = WorldPoints;
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
                if ((w[i].y > point.y) != (w[j].y > point.y) &&
                    point.x < (w[j].x - w[i].x) * (point.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public static class Physics2D
    {
        internal static IEnumerable<Collider2D> Active() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled);

        public static void SyncTransforms() { }

        /// <summary>
        /// Only the ray origin's x and y are tested, and direction and distance are ignored, while
        /// Unity intersects colliders along the whole ray.
        /// </summary>
        public static int GetRayIntersectionNonAlloc(Ray ray, RaycastHit2D[] results, float distance, int layerMask)
        {
            var point = (Vector2)ray.origin;
            var hits = Active()
                .Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z)
                .ToList();
            return Fill(hits, results);
        }

        internal static int Fill(List<Collider2D> found, RaycastHit2D[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            // point is the collider's center here, not the contact or intersection point Unity
            // reports.
            for (int i = 0; i < n; i++) results[i] = new RaycastHit2D { collider = found[i], point = found[i].Center };
            return n;
        }
    }
}
