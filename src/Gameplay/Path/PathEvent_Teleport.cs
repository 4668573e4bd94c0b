/*
 * Path event that parks a follower and plays its Teleport animation. After WaitTime plus a random
 * 0 to 1 second, it puts the follower back at the start of its path at InitialSpeed. Each follower
 * gets its own coroutine, so several can teleport at once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathEvent_Teleport : AbstractPathEvent
    {
        public float WaitTime = 2;
        public Animator TeleportAnimator;
        public Transform TeleportTransform;

        public override void ApplyToFollower(PathFollower follower)
        {
            StartCoroutine(FollowerTeleport(follower));
        }

        private IEnumerator FollowerTeleport(PathFollower follower)
        {
            var currentWaitTime = 0f;
            follower.Speed = 0;
            PathController.RemoveFollower(follower);
            follower.Animator.SetTrigger("Teleport");
            while (currentWaitTime < WaitTime)
            {
                currentWaitTime += Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
            // Rebind and Update(0) return the animator to its default state before the follower
            // reappears.
            follower.Animator.Rebind();
            follower.Animator.Update(0);
            follower.transform.position =
                follower.PathController.Path.path.GetPointAtDistance(0f, PathCreation.EndOfPathInstruction.Loop);
            follower.Speed = follower.InitialSpeed;
            PathController.AddFollower(follower);
        }

        public override bool CheckIfApplicable(PathFollower follower)
        {
            // Unity's bool conversion makes this false for a null or destroyed follower.
            return follower;
        }
    }
}
