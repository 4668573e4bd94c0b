/*
 * Moves an object along a PathCreator vertex path by distance, first walking it straight to the
 * path if it starts off it. SetVertexPath must be called before ControllerUpdate, because it
 * records the nearest path point, the normalised time and the current segment index that each
 * update then advances. Position is interpolated between the two stored vertices whose times
 * bracket the current time, and each call returns the displacement it made.
 */
using PathCreation;
using UnityEngine;

public class VertexPathMoover : MonoBehaviour
{
    public bool IsOnPath { get; private set; }
    public float CurrentPathDistance
    {
        get
        {
            // Time is a fraction of the path's length, from 0 up to below 1, so time 0.25 on a
            // 40-unit path gives 10.
            return _currentTime * _vertexPath.length;
        }
    }
    private void Awake()
    {
        transform = GetComponent<Transform>();
    }
    public void SetVertexPath(VertexPath vertexPath)
    {
        _vertexPath = vertexPath;
        _nearPoint = _vertexPath.GetClosestPointOnPath(transform.position);
        ResetTime();
        ChechOnPath();
    }
    private void ChechOnPath()
    {
        // The object counts as on the path when it is within 0.05 units of the recorded nearest
        // point, compared as squared distance 0.0025.
        IsOnPath = (_nearPoint - transform.position).sqrMagnitude < _minimumSqrDelta;
    }
    private void ResetTime()
    {
        _currentIndex = 1;
        SetTime(_vertexPath.GetClosestTimeOnPath(transform.position));
    }
    public Vector3 ControllerUpdate(float deltaDistance)
    {
        Vector3 preMovementPosition = transform.position;
        if (!IsOnPath)
        {
            transform.position = Vector3
                .MoveTowards(transform.position, _nearPoint, deltaDistance);
            ChechOnPath();
            return transform.position - preMovementPosition;
        }
        SetTime(_currentTime + deltaDistance / _vertexPath.length);
        float lerpStep = Mathf.InverseLerp(
            _vertexPath.times[_currentIndex - 1],
            _vertexPath.times[_currentIndex],
            _currentTime);
        var local = Vector3.Lerp(
            _vertexPath.localPoints[_currentIndex - 1],
            _vertexPath.localPoints[_currentIndex], lerpStep);
        transform.position = _vertexPath.TransformPoint(local);
        return transform.position - preMovementPosition;
    }
    /// <summary>
    /// Wraps once past the end, so 1.03 becomes 0.03 with the index back at 1, then steps the index
    /// forward until times[index] is the first time above the current one.
    /// </summary>
    private void SetTime(float time)
    {
        _currentTime = time;
        if (1f <= _currentTime)
        {
            _currentTime--;
            _currentIndex = 1;
        }
        while (_vertexPath.times[_currentIndex] <= _currentTime)
        {
            _currentIndex++;
        }
    }

    private int _currentIndex;
    private float _currentTime;
    private VertexPath _vertexPath;
    protected Transform transform;
    private const float _minimumSqrDelta = 0.05f * 0.05f;
    private Vector3 _nearPoint;
}
