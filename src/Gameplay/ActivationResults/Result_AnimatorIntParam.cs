/*
 * Result that steps an integer Animator parameter on each run. ModifyParam first changes the
 * stored Value according to Mode, then Execute writes the new Value to the Animator.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_AnimatorIntParam : AbstractActivationResult
    {
        public Animator Animator;
        public string ParamName;
        public int Value;

        public enum AnimatorIntParamMode {
            Increase,
            Decrease,
            IncreaseLoop,
            DecreaseLoop,
        };
        
        public AnimatorIntParamMode Mode;
        [SerializeField]
        private Vector2Int _loopBounds;
        
        public override void Execute()
        {
            if (Animator == null)
            {
                Debug.LogError($"{gameObject.name}: Result_AnimatorIntParam, Animator param is not set.");
                return;
            }

            if (string.IsNullOrEmpty(ParamName))
            {
                Debug.LogError($"{gameObject.name}: Result_AnimatorIntParam, ParamName param is not set.");
                return;
            }

            // Value is changed before it is sent, so the first run sends the serialized start
            // value plus or minus one, not the start value itself; if a check above fails, Value
            // stays unchanged.
            ModifyParam();
         
            Animator.SetInteger(ParamName, Value);
        }

        public override void ExecuteImmediately()
        {
            Execute();
            // A large time step right after setting the value lets transitions that depend on it
            // finish within this call.
            if (Animator != null) Animator.Update(10);
        }

        private void ModifyParam()
        {
            switch (Mode)
            {
                case AnimatorIntParamMode.Increase:
                    Value++;
                    break;
                case AnimatorIntParamMode.Decrease:
                    Value--;
                    break;
                case AnimatorIntParamMode.IncreaseLoop:
                    Value++;
                    // The loop modes wrap inside _loopBounds.x to .y inclusive: with bounds (0,3),
                    // a Value of 3 increases to 4, exceeds 3 and becomes 0. Plain Increase and
                    // Decrease have no bounds.
                    if (Value > _loopBounds.y)
                    {
                        Value = _loopBounds.x;
                    }
                    break;
                case AnimatorIntParamMode.DecreaseLoop:
                    Value--;
                    // With bounds (0,3), a Value of 0 decreases to -1 and wraps to 3.
                    if (Value < _loopBounds.x)
                    {
                        Value = _loopBounds.y;
                    }
                    break;
            }
        }
    }
}
