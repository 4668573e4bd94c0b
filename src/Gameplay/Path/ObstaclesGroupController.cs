/*
 * Opens a path obstacle for a while once every linked obstacle component has left its blocking
 * state. Update polls the components each frame. When all of them report not blocking, a coroutine
 * unblocks PathObstacle, waits Cooldown seconds, blocks it again and calls ReturnObstacle on each
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using _Project._Scripts.Gameplay.ActivationResults;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class ObstaclesGroupController : MonoBehaviour
    {
        public List<Result_ObstacleGroupRemoveObstacle> ObstacleInteractionComponents;
        public PathObstacle PathObstacle;
        public float Cooldown;

        private Coroutine _obstaclesCooldownCoroutine;

        private void Update()
        {
            // A running cycle keeps the handle set, so no second cycle starts until the coroutine
            // clears the handle as its last step.
            if (_obstaclesCooldownCoroutine != null)
            {
                return;
            }

            if (ObstacleInteractionComponents.TrueForAll(o => !o.IsInBlockingState))
            {
                _obstaclesCooldownCoroutine = StartCoroutine(ObstaclesCooldownCoroutine());
            }
        }

        private IEnumerator ObstaclesCooldownCoroutine()
        {
            PathObstacle.SetBlockingState(false);
            yield return new WaitForSeconds(Cooldown);
            PathObstacle.SetBlockingState(true);
            ObstacleInteractionComponents.ForEach(o => { o.ReturnObstacle(); });
            _obstaclesCooldownCoroutine = null;
        }
    }
}
