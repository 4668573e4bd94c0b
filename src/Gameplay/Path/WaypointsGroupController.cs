/*
 * Releases WaypointsFollowers waiting at WAIT_TRIGGER waypoints: all at once, all during a time
 * window, or one at a time in round-robin order through a shared pointer. The same pointer selects
 * which follower AddRandomSpeedDeltaCurrent changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class WaypointsGroupController : MonoBehaviour
    {
        public List<WaypointsFollower> Followers;

        private int _currentPointerIndex;
        private Coroutine _waitTriggerCoroutine;

        public void ResetWaitTriggerAll()
        {
            Followers.ForEach(f => { f.ResetWaitingTrigger(); });
        }

        public void ResetWaitTriggerAllInterval(float interval)
        {
            if (_waitTriggerCoroutine != null)
            {
                return;
            }

            _waitTriggerCoroutine = StartCoroutine(WaitTriggerIntervalCoroutine(interval));
        }

        private IEnumerator WaitTriggerIntervalCoroutine(float interval)
        {
            // Flags are cleared every frame for interval seconds, so a follower that reaches a
            // trigger waypoint in that window is released on a later frame.
            while (interval > 0)
            {
                interval -= Time.deltaTime;
                Followers.ForEach(f => { f.ResetWaitingTrigger(); });
                yield return null;
            }

            _waitTriggerCoroutine = null;
        }

        public void ResetWaitTriggerNext()
        {
            if (Followers.Count == 0)
            {
                return;
            }

            if (_currentPointerIndex >= Followers.Count)
            {
                _currentPointerIndex = 0;
            }

            Followers[_currentPointerIndex].ResetWaitingTrigger();
            // The pointer ends on the next follower to release; with 3 followers, successive calls
            // release 0, 1, 2, 0.
            _currentPointerIndex++;
        }

        public void AddRandomSpeedDeltaCurrent(float deltaModule)
        {
            // After the last follower is released, the pointer equals Count, and this does nothing
            // until ResetWaitTriggerNext wraps it.
            if (_currentPointerIndex >= Followers.Count)
            {
                return;
            }

            // Speed becomes InitialSpeed plus a uniform random delta; InitialSpeed 5 and
            // deltaModule 1 give a speed from 4 to 6.
            var delta = UnityEngine.Random.Range(-deltaModule, deltaModule);
            Followers[_currentPointerIndex].Speed = Followers[_currentPointerIndex].InitialSpeed;
            Followers[_currentPointerIndex].Speed += delta;
        }

        private void AddAllChildrenToFollowers()
        {
            // Inactive children are not found, and followers already in the list are skipped.
            var children = GetComponentsInChildren<WaypointsFollower>();

            foreach (var child in children)
            {
                if (Followers.Contains(child))
                {
                    continue;
                }

                Followers.Add(child);
            }
        }
    }
}
