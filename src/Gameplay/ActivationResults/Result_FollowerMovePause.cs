/*
 * Result that asks an IMovingCharacterInteractions component on this same object to pause for
 * PauseTime. If there is no such component, it does nothing.
 */
using _Project._Scripts.Gameplay.Path;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_FollowerMovePause : AbstractActivationResult
    {
        public float PauseTime = 2f;
        
        public override void Execute()
        {
            var movingCharacter = GetComponent<IMovingCharacterInteractions>();
            if (movingCharacter != null)
                movingCharacter.MovePause(PauseTime);
        }
    }
}
