/*
 * Walks the Animator's object toward EndPoint so it arrives when the clip ends, feeding direction
 * and speed to the animator each frame. When the clip is paused or exited, those parameters are
 * zeroed.
 */
using System;
using _Project._Scripts.Gameplay.Path;
using UnityEngine;
using UnityEngine.Playables;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    public class MoveControlBehaviour : PlayableBehaviour
    {
        public Vector2 EndPoint;
        public Animator CharacterAnimator;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (!CharacterAnimator)
                return;
            // This is the time left in the clip, recomputed every frame so the speed adapts to
            // where the object actually is.
            var remainingTime = (float) (playable.GetDuration() - playable.GetTime());

            var velocity = EndPoint - (Vector2)CharacterAnimator.transform.position;
            var velocityNormalized = velocity.normalized;
            // For example, 4 units away with 2 seconds left gives speed 2, and a 0.02 s frame
            // moves 0.04 units.
            var speed = remainingTime > 0 ? velocity.magnitude / remainingTime : 0f;
            var deltaOffset = velocityNormalized * speed * info.deltaTime;

            CharacterAnimator.transform.Translate(deltaOffset);
            // These use the parameter names defined on PathFollower, so the same Animator
            // Controller serves both movers.
            CharacterAnimator.SetFloat(PathFollower.DirectionXParam, velocityNormalized.x);
            CharacterAnimator.SetFloat(PathFollower.DirectionYParam, velocityNormalized.y);
            CharacterAnimator.SetFloat(PathFollower.SpeedParam, speed);
        }

        /// <summary>
        /// Zeroes speed and direction so the character stops its walk animation.
        /// </summary>
        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            base.OnBehaviourPause(playable, info);
            if (!CharacterAnimator)
                return;
            CharacterAnimator.SetFloat(PathFollower.DirectionXParam, 0);
            CharacterAnimator.SetFloat(PathFollower.DirectionYParam, 0);
            CharacterAnimator.SetFloat(PathFollower.SpeedParam, 0);
        }
    }
}
