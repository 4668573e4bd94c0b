/*
 * Result that plays a named clip on a legacy Animation component, logging and doing nothing when
 * the component or the clip name is missing.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_LegacyAnimationPlay : AbstractActivationResult
    {
        public Animation Animator;
        public string AnimationToPlay;
        
        public override void Execute()
        {
            if (Animator == null)
            {
                Debug.LogError($"{gameObject.name}: Result_LegacyAnimationPlay, Animator param is not set.");
                return;
            }
            
            if (string.IsNullOrEmpty(AnimationToPlay))
            {
                Debug.LogError($"{gameObject.name}: Result_LegacyAnimationPlay, AnimationToPlay param is not set.");
                return;
            }

            Animator.Play(AnimationToPlay);
        }
        
        /// <summary>
        /// Replaying saved state plays the clip the normal way; it does not skip to the clip's end.
        /// </summary>
        public override void ExecuteImmediately()
        {
            Execute();
        }
    }
}
