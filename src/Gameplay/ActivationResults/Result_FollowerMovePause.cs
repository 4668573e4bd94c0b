using _Project._Scripts.Gameplay.Path;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_FollowerMovePause : AbstractActivationResult
    {
        public float PauseTime = 2f;
        
        public override void Execute()
        {
            var path = GetComponent<IMovingCharacterInteractions>();
            if (path != null)
                path.MovePause(PauseTime);
        }
    }
}
