/*
 * Result that flips TargetObject between active and inactive based on its own active flag, logging
 * on each run.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_ToggleActive : AbstractActivationResult
    {
        public GameObject TargetObject;
        
        public override void Execute()
        {
            Debug.Log("Toggle_Active");
            TargetObject.SetActive(!TargetObject.activeSelf);
        }
    }
}
