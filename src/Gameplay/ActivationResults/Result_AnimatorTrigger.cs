/*
 * Result that fires a named Animator trigger, with an immediate variant that pushes the Animator
 * straight into the state it leads to.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_AnimatorTrigger : AbstractActivationResult
    {
        public Animator Animator;
        public string TriggerName;
        
        public override void Execute()
        {
            if (Animator == null)
            {
                Debug.LogError($"{gameObject.name}: Result_AnimatorTrigger, Animator param is not set.");
                return;
            }
            
            if (string.IsNullOrEmpty(TriggerName))
            {
                Debug.LogError($"{gameObject.name}: Result_AnimatorTrigger, TriggerName param is not set.");
                return;
            }

            Animator.SetTrigger(TriggerName);
        }
        
        public override void ExecuteImmediately()
        {
            //taken from https://support.unity.com/hc/en-us/articles/115008125443-Best-Practices-for-Instantly-Reaching-a-State
            
            if (Animator == null)
            {
                // With no Animator, Execute only logs the missing reference.
                Execute();
                return;
            }

            // Culling is forced to AlwaysAnimate so an off-screen Animator still evaluates during
            // the forced updates, then put back to the cached mode.
            var cullingModeCached = Animator.cullingMode;
            
            Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                
            Execute();
            // Several large time steps let the trigger be consumed and the transitions after it
            // complete before this method returns.
            Animator.Update(100f);
            Animator.Update(100f);
            Animator.Update(100f);

            Animator.cullingMode = cullingModeCached;
        }
    }
}
