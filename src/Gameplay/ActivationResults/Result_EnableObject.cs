/*
 * Result that activates TargetObject, which has to be assigned in the Inspector.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_EnableObject : AbstractActivationResult
    {
        public GameObject TargetObject;
        
        public override void Execute()
        {
            TargetObject.SetActive(true);
        }
    }
}
