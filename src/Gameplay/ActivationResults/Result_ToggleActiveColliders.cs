/*
 * Result that flips the enabled flag of each listed 2D collider on its own, so colliders that
 * start in different states stay opposite to each other.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_ToggleActiveColliders : AbstractActivationResult
    {
        public List<Collider2D> TargetCollider2Ds;

        public override void Execute()
        {
            TargetCollider2Ds.ForEach(c => c.enabled = !c.enabled);
        }
    }
    
}
