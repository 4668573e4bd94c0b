/*
 * Result that plays a random clip on the ScriptableAnimator that RequireComponent keeps on this
 * object; the reference is cached once in Awake.
 */
using _Project._Scripts.Utils;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    [RequireComponent(typeof(ScriptableAnimator))]
    public class Result_ScriptableAnimatorPlayRandom : AbstractActivationResult
    {
        private ScriptableAnimator _scriptableAnimator;
        
        void Awake()
        {
            _scriptableAnimator = GetComponent<ScriptableAnimator>();
        }
        
        public override void Execute()
        {
            _scriptableAnimator.PlayRandom();
        }
    }
}
