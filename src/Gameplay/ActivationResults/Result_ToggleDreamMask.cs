/*
 * Result that shows the DreamMask when it is hidden and hides it when it is visible, optionally
 * only on the first run. ExecuteImmediately is empty, so replaying saved state leaves the mask as
 * it is.
 */
using _Project._Scripts.Gameplay.DreamLayer;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_ToggleDreamMask : AbstractActivationResult
    {
        [SerializeField] private DreamMask _dreamMask;
        [SerializeField] private bool _executeOnce;

        private bool _isExecuted;

        public override void Execute()
        {
            if (_executeOnce && _isExecuted)
                return;
            
            _isExecuted = true;
            
            if (_dreamMask.IsVisible)
                _dreamMask.Hide();
            else
                _dreamMask.Show();
        }

        public override void ExecuteImmediately()
        {
        }
    }
}
