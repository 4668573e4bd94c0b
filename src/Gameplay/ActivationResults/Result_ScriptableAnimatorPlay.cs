/*
 * Result that plays a named clip on a ScriptableAnimator fetched from the same object in Awake.
 * When ClipName is empty, it plays a random clip instead.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_ScriptableAnimatorPlay : AbstractActivationResult
    {
        public string ClipName;
        private _Project._Scripts.Utils.ScriptableAnimator _animator;
        

        void Awake()
        {
            _animator = GetComponent<_Project._Scripts.Utils.ScriptableAnimator>();
        }
        
        public override void Execute()
        {
            if (string.IsNullOrEmpty(ClipName))
            {
                _animator.PlayRandom();
                return;
            }
            
            _animator.Play(ClipName);
        }
    }
}
