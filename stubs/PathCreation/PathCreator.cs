// Stand-in for Path Creator (PathCreation): PathCreator holds a VertexPath, a polyline through points
// in the creator's local space, placed in the world by the creator's transform.
//
// Host face: PathCreator.SetPoints(Vector3[] localPoints, bool isClosedLoop = false) gives the
// path's points (a closed loop runs back from the last point to the first). The points are
// serialized fields, so Instantiate copies them. The VertexPath is built on the first read of
// `path` after SetPoints, taking the transform as it is then; VertexPath.UpdateLocalToWorldMatrix
// takes it again.
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Loop,
        Reverse,
        Stop
    }

    public class PathCreator : MonoBehaviour
    {
        [SerializeField] private Vector3[] _localPoints = new Vector3[0];
        [SerializeField] private bool _isClosedLoop;
        private VertexPath _path;

        public VertexPath path => _path ??= new VertexPath(_localPoints, _isClosedLoop, transform);

        /// <summary>Host face: the path's points in local space, and whether it closes into a loop.</summary>
        public void SetPoints(Vector3[] localPoints, bool isClosedLoop = false)
        {
            _localPoints = (Vector3[])localPoints.Clone();
            _isClosedLoop = isClosedLoop;
            _path = null;
        }
    }
}
