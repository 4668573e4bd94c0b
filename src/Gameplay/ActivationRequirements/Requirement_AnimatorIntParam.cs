/*
 * Polls the animator every frame and keeps IsMet true exactly while the named integer parameter
 * equals AnimatorParamValue, so the requirement can turn false again.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationRequirements
{
    public class Requirement_AnimatorIntParam : AbstractActivationRequirement
    {
        public Animator TargetAnimator;
        public string AnimatorParamName;
        public int AnimatorParamValue;

        private void Update()
        {
            IsMet = TargetAnimator.GetInteger(AnimatorParamName) == AnimatorParamValue;
        }
    }
}
