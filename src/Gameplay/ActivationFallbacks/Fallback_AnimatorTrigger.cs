/*
 * Fallback that fires the named animator trigger; with no animator assigned, Execute does nothing.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationFallbacks
{
    public class Fallback_AnimatorTrigger : AbstractActivationFallback
    {
        public Animator TargetAnimator;
        public string TriggerName;

        public override void Execute()
        {
            if (TargetAnimator != null)
            {
                TargetAnimator.SetTrigger(TriggerName);
            }
        }
    }
}
