/*
 * Point on a path that can block followers. Its distance along the path is measured in Awake from
 * the nearest path point. Toggling IsBlockingPath adds it to or removes it from the controller's
 * sorted obstacle list, which PathController.Update checks.
 */
using PathCreation;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathObstacle : MonoBehaviour
    {
        public bool IsBlockingPath
        {
            get => _isBlockingPath;
            private set
            {
                _isBlockingPath = value;
                // Without a controller the flag changes, but nothing is blocked.
                if (!_pathController)
                {
                    return;
                }

                if (_isBlockingPath)
                {
                    _pathController.AddObstacle(this);
                }
                else
                {
                    _pathController.RemoveObstacle(this);
                }
            }
        }

        public float CurrentPathDistance { get; set; }

        [SerializeField] private bool _isBlockingOnStart = false;
        [SerializeField] private PathController _pathController;

        private bool _isBlockingPath;

        private void Awake()
        {
            // Distance is measured only here and only with a controller; moving the obstacle later
            // does not re-measure it.
            if (_pathController) CurrentPathDistance = _pathController.Path.path.GetClosestDistanceAlongPath(transform.position);
            IsBlockingPath = _isBlockingOnStart;
        }

        public void SetBlockingState(bool isBlocking)
        {
            IsBlockingPath = isBlocking;
        }

        public void SwitchBlockingState()
        {
            IsBlockingPath = !IsBlockingPath;
        }

        private void OnDrawGizmos()
        {
            if (!_pathController || !_pathController.Path)
            {
                return;
            }

            // A red sphere marks where the obstacle sits on the path.
            var pos = _pathController.Path.path.GetClosestPointOnPath(transform.position);
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(pos, 0.2f);
        }
    }
}
