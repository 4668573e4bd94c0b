/*
 * Moves a character through a list of waypoint transforms in a loop and runs a behaviour at each
 * one. MoveCoroutine steps toward the current waypoint each frame. On arrival it waits for
 * WaypointReachedCoroutine to finish, then advances the index and aims Direction at the next
 * point. The behaviours can pause, wait for an outside trigger, teleport, change speed, stop,
 * deactivate the object or flip colliders. The Speed and Direction setters feed the animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class WaypointsFollower : MonoBehaviour, IMovingCharacterInteractions
    {
        public Vector2 Direction
        {
            get => _direction;
            set
            {
                _direction = value;
                // SkipSettingDirection only leaves the animator unchanged; the value is still
                // stored.
                if (Animator != null && !SkipSettingDirection)
                {
                    Animator.SetFloat(PathFollower.DirectionXParam, _direction.x);
                    Animator.SetFloat(PathFollower.DirectionYParam, _direction.y);
                }
            }
        }

        public float Speed
        {
            get => _speed;
            set
            {
                _speed = value;
                if (Animator != null) Animator.SetFloat(PathFollower.SpeedParam, Speed);
            }
        }

        public Animator Animator;
        
        public List<WaypointSettings> Waypoints;
        public float InitialSpeed = 5f;
        public bool SkipSettingDirection;

        private Vector2 _direction;
        private int _currentWaypointsIndex;
        private float _speed;
        /// <summary>
        /// The speed that MovePause restores; it is copied from InitialSpeed on each StartMoving.
        /// </summary>
        private float _initialSpeed;
        private Coroutine _movePauseCoroutine;
        private Coroutine _moveCoroutine;
        /// <summary>
        /// Set by a WAIT_TRIGGER waypoint and cleared from outside through ResetWaitingTrigger.
        /// </summary>
        private bool _waitingForTrigger;

        public void MovePause(float pause)
        {
            if (_movePauseCoroutine != null)
            {
                StopCoroutine(_movePauseCoroutine);
            }

            _movePauseCoroutine = StartCoroutine(MovePauseCoroutine(pause));
        }

        /// <summary>
        /// After the pause, Direction stays zero until the next waypoint is reached. Speed returns
        /// to _initialSpeed rather than any speed set by a SET_SPEED waypoint.
        /// </summary>
        private IEnumerator MovePauseCoroutine(float pause)
        {
            Speed = 0;
            Direction = Vector2.zero;
            yield return new WaitForSeconds(pause);
            Speed = _initialSpeed;
        }

        private void Start()
        {
            StartMoving();
        }

        private IEnumerator MoveCoroutine()
        {
            while (true)
            {
                // At zero speed the follower holds its place and no waypoint logic runs.
                if (Speed.Equals(0))
                {
                    yield return null;
                    continue;
                }

                var point = Waypoints[_currentWaypointsIndex];

                transform.position =
                    Vector2.MoveTowards(transform.position, point.WaypointTransform.position, Speed * Time.deltaTime);
                // MoveTowards returns the target exactly once it is within one step, so an exact
                // comparison detects arrival.
                if ((Vector2) transform.position == (Vector2) point.WaypointTransform.position)
                {
                    // Movement is blocked until the behaviour finishes; a WAIT_TIME waypoint holds
                    // the loop for WaitTime seconds.
                    yield return WaypointReachedCoroutine(point);

                    NextWaypoint();
                    SetDirectionToWaypoint();
                }

                yield return null;
            }
        }

        /// <summary>
        /// Wraps after the last waypoint: with 3 waypoints the index goes 0, 1, 2, 0.
        /// </summary>
        private void NextWaypoint()
        {
            if (_currentWaypointsIndex >= Waypoints.Count - 1)
            {
                _currentWaypointsIndex = 0;
            }
            else
            {
                _currentWaypointsIndex++;
            }
        }

        /// <summary>
        /// Restarts from the first waypoint, and is the way to resume after a STOP or DISABLE
        /// waypoint.
        /// </summary>
        public void StartMoving()
        {
            if (_moveCoroutine != null)
            {
                StopCoroutine(_moveCoroutine);
            }

            _currentWaypointsIndex = 0;
            Speed = InitialSpeed;
            _initialSpeed = InitialSpeed;

            enabled = true;
            _moveCoroutine = StartCoroutine(MoveCoroutine());
        }

        public void ResetWaitingTrigger()
        {
            _waitingForTrigger = false;
        }

        private IEnumerator WaypointReachedCoroutine(WaypointSettings waypointSettings)
        {
            if (!string.IsNullOrEmpty(waypointSettings.Animation) && Animator)
            {
                Animator.Play(waypointSettings.Animation);
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.NO)
                yield break;

            if (waypointSettings.Behaviour == WaypointBehaviour.WAIT_TIME)
            {
                float speed = Speed;
                Speed = 0;
                Direction = Vector2.zero;
                yield return new WaitForSeconds(waypointSettings.WaitTime);
                Speed = speed;
                yield break;
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.TELEPORT_NEXT)
            {
                NextWaypoint();
                var nextWaypoint = Waypoints[_currentWaypointsIndex];
                transform.position = nextWaypoint.WaypointTransform.position;
                // Runs the destination's own behaviour, and then MoveCoroutine advances again.
                // TELEPORT_NEXT at waypoint 1 jumps to 2, runs its behaviour and then heads for 3.
                yield return WaypointReachedCoroutine(nextWaypoint);
                yield break;
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.WAIT_TRIGGER)
            {
                var speed = Speed;
                Speed = 0;
                Direction = Vector2.zero;
                _waitingForTrigger = true;
                // Polled each frame until ResetWaitingTrigger clears the flag; the saved speed is
                // then restored.
                while (_waitingForTrigger)
                {
                    yield return null;
                }

                Speed = speed;
                yield break;
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.STOP)
            {
                // With the move loop stopped, movement ends until StartMoving is called, which
                // restarts at the first waypoint.
                StopCoroutine(_moveCoroutine);
                Speed = 0;
                Direction = Vector2.zero;
                yield break;
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.SET_SPEED)
            {
                Speed = waypointSettings.Speed;
                yield break;
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.DISABLE)
            {
                StopCoroutine(_moveCoroutine);
                gameObject.SetActive(false);
                yield break;
            }

            if (waypointSettings.Behaviour == WaypointBehaviour.TOGGLE_COLLIDERS)
            {
                // Passing true includes inactive children; each collider's enabled flag is
                // inverted, so disabled colliders turn on.
                GetComponentsInChildren<Collider2D>(true).ForEach(c => { c.enabled = !c.enabled; });
                yield break;
            }
        }


        private void SetDirectionToWaypoint()
        {
            var nextWarpoint = Waypoints[_currentWaypointsIndex];
            // Not normalized, so the vector's length is the distance: from (0, 0) to (3, 4) gives
            // (3, 4).
            Direction = ((Vector2) nextWarpoint.WaypointTransform.position - (Vector2) transform.position);
        }

        private void OnDrawGizmos()
        {
            foreach (var waypoint in Waypoints)
            {
                // Null entries and waypoints without a transform are skipped.
                if (waypoint == null || !waypoint.WaypointTransform)
                {
                    continue;
                }

                var pos = waypoint.WaypointTransform.position;
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(pos, 0.2f);
            }
        }
    }

    /// <summary>
    /// Per-waypoint data: WaitTime is read only by WAIT_TIME and Speed only by SET_SPEED.
    /// Animation, when not empty, plays for any behaviour.
    /// </summary>
    [Serializable]
    public class WaypointSettings
    {
        public WaypointBehaviour Behaviour;
        public Transform WaypointTransform;
        public float WaitTime;
        public float Speed;
        public string Animation;
    }
}
