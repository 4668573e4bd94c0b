/*
 * Moves followers along a PathCreator path, keeps a gap to the follower or blocking obstacle
 * ahead, and fires the path events they cross. Followers and obstacles sit in lists sorted by path
 * distance. Update walks both lists from the far end backward, so each follower is limited by the
 * nearest thing in front of it. Per-follower movement offers the events in the step range,
 * advances the follower and raises OnMoveCycleFinished when its distance drops, which marks a loop
 * back to the start.
 */
using System.Collections.Generic;
using System.Linq;
using PathCreation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace _Project._Scripts.Gameplay.Path
{
    [RequireComponent(typeof(PathCreator))]
    public class PathController : MonoBehaviour
    {
        private readonly FollowerComparer comparer = new FollowerComparer();
        /// <summary>
        /// Membership set that keeps AddFollower from inserting the same follower into the sorted
        /// list twice.
        /// </summary>
        private readonly HashSet<PathFollower> _followers = new HashSet<PathFollower>();
        /// <summary>
        /// Ordered by ascending CurrentPathDistance; Update relies on this order to find the
        /// follower directly ahead.
        /// </summary>
        private readonly List<PathFollower> _sortedFollowers = new List<PathFollower>();

        [SerializeField] public PathCreator Path;

        private List<PathObstacle> _obstacles = new List<PathObstacle>();

        private List<AbstractPathEvent> _pathEvents;

        /// <summary>
        /// Raised when a follower's distance is smaller after a move than before, meaning it
        /// wrapped past the path end.
        /// </summary>
        public UnityPathFollowerEvent OnMoveCycleFinished = new UnityPathFollowerEvent();

        private void OnValidate()
        {
            if (Path == null)
            {
                Path = GetComponent<PathCreator>();
            }
        }

        public void AddFollower(PathFollower follower)
        {
            // The controller and vertex path are assigned on every call, even when the follower is
            // already registered.
            follower.PathController = this;
            follower.SetVertexPath(Path.path);
            if (!_followers.Contains(follower))
            {
                // The comparer never returns 0, so BinarySearch always returns the bitwise
                // complement of the insertion point. For distances [2, 5], inserting 3 returns ~1,
                // and the follower goes in at 1.
                var index = _sortedFollowers.BinarySearch(follower, comparer);

                _sortedFollowers.Insert(~index, follower);
            }

            _followers.Add(follower);
        }

        public void AddObstacle(PathObstacle pathObstacle)
        {
            // Uses the same complement trick as followers, so obstacles stay sorted by distance.
            var index = _obstacles.BinarySearch(pathObstacle, comparer);

            _obstacles.Insert(~index, pathObstacle);
        }

        public void RemoveObstacle(PathObstacle pathObstacle)
        {
            _obstacles.Remove(pathObstacle);
        }


        public void RemoveFollower(PathFollower follower)
        {
            _followers.Remove(follower);
            _sortedFollowers.Remove(follower);
        }

        private void Start()
        {
            Path.path.UpdateLocalToWorldMatrix();
            _pathEvents = GetComponentsInChildren<AbstractPathEvent>().ToList();
            _pathEvents.ForEach(e => { e.Init(this); });
        }

        private void Update()
        {
            // Holds the distance of the follower processed last, which is the one directly ahead
            // of the next; MaxValue means nothing is ahead.
            var frontObstacle = float.MaxValue;
            var frontStaticObstacle = float.MaxValue;
            // The obstacle pointer only moves backward as followers get nearer the start, so each
            // sorted list is scanned once per frame.
            var currentObstacle = _obstacles.Count - 1;

            for (var currentFollower = _sortedFollowers.Count - 1; currentFollower >= 0; currentFollower--)
            {
                var follower = _sortedFollowers[currentFollower];

                // Skips every obstacle beyond this follower, and the last one skipped is the
                // nearest obstacle ahead. With obstacles at 3, 7 and 12 and a follower at 6,
                // frontStaticObstacle ends at 7.
                while (currentObstacle >= 0 &&
                       _obstacles[currentObstacle].CurrentPathDistance > follower.CurrentPathDistance)
                {
                    frontStaticObstacle = _obstacles[currentObstacle].CurrentPathDistance;
                    currentObstacle -= 1;
                }

                // A follower at zero or negative speed is neither moved nor offered events, but it
                // still counts as the obstacle for the follower behind it.
                if (follower.Speed > 0)
                {
                    MoveFollowerAlongPath(follower, Mathf.Min(frontObstacle, frontStaticObstacle));
                }

                frontObstacle = follower.CurrentPathDistance;
            }

            // One rotation per frame restores the order after a follower wraps from the end back
            // to the start.
            SoftSort(_sortedFollowers);
        }

        /// <summary>
        /// Compares only the last two entries. If the last is smaller, it has wrapped and is moved
        /// to the front: [2, 5, 8] with 8 wrapping to 0.3 gives [2, 5, 0.3], then [0.3, 2, 5].
        /// </summary>
        private void SoftSort(List<PathFollower> sortedFollowers)
        {
            var i = sortedFollowers.Count - 1;

            if (i < 1)
            {
                return;
            }

            // Compare returns 1 for an equal or larger distance, so a tail that is in order exits
            // here.
            if (comparer.Compare(sortedFollowers[i], sortedFollowers[i - 1]) > 0)
            {
                return;
            }

            var swap = sortedFollowers[i];
            sortedFollowers.RemoveAt(i);
            sortedFollowers.Insert(0, swap);
        }

        private void MoveFollowerAlongPath(PathFollower follower, float obstacleDistance)
        {
            // Holds the follower when the gap ahead is under its search radius. At distance 10,
            // with an obstacle at 10.5 and a radius of 1, the gap of 0.5 blocks the move.
            if (obstacleDistance - follower.CurrentPathDistance < follower.ObstacleSearchRadius)
            {
                return;
            }

            var deltaMove = follower.Speed * Time.deltaTime;

            // Events whose Distance lies in [current, current + step] are offered to the follower.
            // At 4.9 with a 0.2 step, an event at 5 fires. The list is not sorted, so every event
            // is checked.
            if (follower.IsOnPath && _pathEvents.Count > 0)
            {
                var followerEnd = follower.CurrentPathDistance + deltaMove;

                for (var i = _pathEvents.Count - 1; i >= 0; i--)
                {
                    var pathEvent = _pathEvents[i];

                    if (pathEvent.Distance < follower.CurrentPathDistance)
                    {
                        continue;
                    }

                    if (pathEvent.Distance > followerEnd)
                    {
                        continue;
                    }

                    pathEvent.TryApplyToFollower(follower);
                }
            }

            var distanceBefore = follower.CurrentPathDistance;
            var offset = follower.ControllerUpdate(deltaMove);
            // The offset divided by the step length becomes the direction; the guard avoids
            // dividing by a zero step.
            if (deltaMove != 0) follower.Direction = offset / deltaMove;
            // A smaller distance after the move means the follower looped back to the start of the
            // path.
            if (follower.CurrentPathDistance < distanceBefore) OnMoveCycleFinished.Invoke(follower);
        }

        /// <summary>
        /// Places each child at a random distance along the path, looping past the end.
        /// </summary>
        private void RandomizeChildrenPosOnPath()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);

                var position = Path.path.GetPointAtDistance(Random.Range(0, Path.path.length),
                    EndOfPathInstruction.Loop);

                child.transform.position = position;
            }
        }

        /// <summary>
        /// Adds a PathFollower pointed at this controller to each child that lacks one; children
        /// that already have a follower are left alone.
        /// </summary>
        private void AddPathFollowerToChildren()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.GetComponent<PathFollower>() == null)
                {
                    child.gameObject.AddComponent<PathFollower>().PathController = this;
                }
            }
        }

        /// <summary>
        /// Orders followers and obstacles by path distance. Mathf.Sign returns 1 for zero, so
        /// Compare yields only 1 or -1, and equal distances sort as greater.
        /// </summary>
        private class FollowerComparer : IComparer<PathFollower>, IComparer<PathObstacle>
        {
            public int Compare(PathFollower x, PathFollower y)
            {
                return (int) Mathf.Sign(x.CurrentPathDistance - y.CurrentPathDistance);
            }

            public int Compare(PathObstacle x, PathObstacle y)
            {
                return (int) Mathf.Sign(x.CurrentPathDistance - y.CurrentPathDistance);
            }
        }
    }

    /// <summary>
    /// Event type for OnMoveCycleFinished, passing the follower that looped.
    /// </summary>
    public class UnityPathFollowerEvent : UnityEngine.Events.UnityEvent<PathFollower>
    {
    }
}
