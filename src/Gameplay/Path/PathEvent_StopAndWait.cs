/*
 * Path event that takes a follower off its path controller, walks it to WaitPoint, holds it for
 * WaitTime seconds and then hands it back to the controller. It holds one follower at a time in
 * _follower, and while that is set, CheckIfApplicable returns false for any follower.
 */
using System.Collections;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathEvent_StopAndWait : AbstractPathEvent
    {
        public float WaitTime = 5f;
        public Transform WaitPoint;
        public bool DisableAnimator;

        private PathFollower _follower;
        private float _currentWaitTime;

        public override void ApplyToFollower(PathFollower follower)
        {
            _follower = follower;
            _currentWaitTime = 0;
            // Once removed, the follower is no longer moved by PathController, so the coroutine
            // can drive its transform.
            PathController.RemoveFollower(follower);
            StartCoroutine(FollowerWaitCoroutine());
        }

        private IEnumerator FollowerWaitCoroutine()
        {
            if (_follower == null)
            {
                yield break;
            }

            // Moves at InitialSpeed units per second; MoveTowards lands exactly on the point, so
            // the loop ends.
            while (_follower.transform.position != WaitPoint.transform.position)
            {
                _follower.transform.position = Vector3.MoveTowards(_follower.transform.position,
                    WaitPoint.transform.position, _follower.InitialSpeed * Time.deltaTime);
                yield return null;
            }

            if (_follower.Animator && DisableAnimator)
            {
                _follower.Animator.enabled = false;
            }

            while (_currentWaitTime < WaitTime)
            {
                _currentWaitTime += Time.deltaTime;
                yield return null;
            }

            if (_follower.Animator && DisableAnimator)
            {
                _follower.Animator.enabled = true;
            }

            yield return ReleaseFollower();
        }

        private IEnumerator ReleaseFollower()
        {
            PathController.AddFollower(_follower);
            // _follower stays set, and the event stays closed, until the follower's distance
            // reaches Distance after it rejoins the path.
            while (_follower.CurrentPathDistance < Distance)
            {
                yield return null;
            }

            _follower = null;
        }

        public override bool CheckIfApplicable(PathFollower follower)
        {
            return _follower == null;
        }
    }
}
