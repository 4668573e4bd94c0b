// Stand-in for Path Creator's VertexPath (PathCreation): a polyline of local points with their
// normalised times (distance along the path over its length, 0 at the first point, 1 at the last),
// placed in the world by its creator's transform as taken at construction and at
// UpdateLocalToWorldMatrix. A closed loop repeats its first point at the end. Points and distances
// in and out of the public methods are in world space.
using UnityEngine;

namespace PathCreation
{
    public class VertexPath
    {
        public readonly Vector3[] localPoints;
        public readonly float[] times;
        public readonly float length;

        private readonly Transform _transform;
        private Vector3 _position;
        private Quaternion _rotation = Quaternion.identity;
        private Vector3 _scale = Vector3.one;

        internal VertexPath(Vector3[] points, bool isClosedLoop, Transform transform)
        {
            if (points.Length == 0) points = new[] { Vector3.zero };
            bool close = isClosedLoop && points.Length > 1;
            localPoints = new Vector3[points.Length + (close ? 1 : 0)];
            points.CopyTo(localPoints, 0);
            if (close) localPoints[localPoints.Length - 1] = points[0];

            var distances = new float[localPoints.Length];
            for (int i = 1; i < localPoints.Length; i++)
                distances[i] = distances[i - 1] + Vector3.Distance(localPoints[i - 1], localPoints[i]);
            length = distances[distances.Length - 1];
            times = new float[localPoints.Length];
            for (int i = 0; i < times.Length; i++) times[i] = length > 0 ? distances[i] / length : 0f;
            if (length > 0) times[times.Length - 1] = 1f;

            _transform = transform;
            UpdateLocalToWorldMatrix();
        }

        /// <summary>Takes the creator's transform again, for paths whose object has moved.</summary>
        public void UpdateLocalToWorldMatrix()
        {
            if (_transform == null) return;
            _position = _transform.position;
            _rotation = _transform.rotation;
            _scale = _transform.lossyScale;
        }

        public Vector3 TransformPoint(Vector3 localPoint) => _position + _rotation * Vector3.Scale(_scale, localPoint);

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop) =>
            GetPointAtTime(length > 0 ? dst / length : 0f, endOfPathInstruction);

        public Vector3 GetClosestPointOnPath(Vector3 worldPoint) => TransformPoint(LocalPointAtTime(GetClosestTimeOnPath(worldPoint)));

        public float GetClosestDistanceAlongPath(Vector3 worldPoint) => GetClosestTimeOnPath(worldPoint) * length;

        /// <summary>The time (0 to 1) of the path point nearest to worldPoint.</summary>
        public float GetClosestTimeOnPath(Vector3 worldPoint)
        {
            if (localPoints.Length < 2) return 0f;
            float bestSqr = float.MaxValue, bestTime = 0f;
            var a = TransformPoint(localPoints[0]);
            for (int i = 1; i < localPoints.Length; i++)
            {
                var b = TransformPoint(localPoints[i]);
                var ab = b - a;
                float abSqr = Vector3.Dot(ab, ab);
                float s = abSqr > 0 ? Mathf.Clamp01(Vector3.Dot(worldPoint - a, ab) / abSqr) : 0f;
                float sqr = (a + ab * s - worldPoint).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    bestTime = Mathf.Lerp(times[i - 1], times[i], s);
                }
                a = b;
            }
            return bestTime;
        }

        private Vector3 GetPointAtTime(float t, EndOfPathInstruction endOfPathInstruction)
        {
            switch (endOfPathInstruction)
            {
                case EndOfPathInstruction.Loop: t = Mathf.Repeat(t, 1f); break;
                case EndOfPathInstruction.Reverse: t = Mathf.PingPong(t, 1f); break;
                default: t = Mathf.Clamp01(t); break;
            }
            return TransformPoint(LocalPointAtTime(t));
        }

        private Vector3 LocalPointAtTime(float t)
        {
            if (localPoints.Length < 2) return localPoints[0];
            int i = 1;
            while (i < times.Length - 1 && times[i] < t) i++;
            return Vector3.Lerp(localPoints[i - 1], localPoints[i], Mathf.InverseLerp(times[i - 1], times[i], t));
        }
    }
}
