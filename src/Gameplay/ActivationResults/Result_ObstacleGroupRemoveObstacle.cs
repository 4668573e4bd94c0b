/*
 * Obstacle that a trigger slides out of the way. Execute moves it from its Awake position to that
 * position plus MovePointRelative while shaking it, and the public ReturnObstacle moves it back.
 * IsInBlockingState tells whether the obstacle sits at its start. _moveCoroutine works as a busy
 * flag, so requests in either direction are ignored until the current move ends.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_ObstacleGroupRemoveObstacle : AbstractActivationResult
    {
        public Vector2 MovePointRelative;
        public float SpeedRemove;
        public float SpeedReturn;
        public bool IsInBlockingState;

        private Vector2 _initialPos;
        private Vector2 _movePos;
        
        private Coroutine _moveCoroutine;

        void Awake()
        {
            // Both end points are captured once here, so moving the object later does not shift
            // them.
            _initialPos = transform.position;
            _movePos = _initialPos + MovePointRelative;
        }
        
        public void ReturnObstacle()
        {
            if (_moveCoroutine != null)
                return;
            
            _moveCoroutine = StartCoroutine(ReturnObstacleCoroutine());
        }
        
        private IEnumerator ReturnObstacleCoroutine()
        {
            // Blocking is raised at the start of the return, but Execute still refuses until this
            // coroutine clears _moveCoroutine.
            IsInBlockingState = true;
            
            var distance = Vector2.Distance(_movePos, _initialPos);
            // The duration comes from speed: a 3-unit offset with SpeedReturn 1.5 takes 2 seconds.
            var returnDuration = distance / SpeedReturn;
            
            var tween = transform.DOMove(_initialPos, returnDuration);
            // The wait also ends if the tween is killed or paused elsewhere, so the busy flag
            // cannot stay set forever.
            yield return new WaitWhile(() => tween.IsActive() && tween.IsPlaying());
            _moveCoroutine = null;
        }
        
        public override void Execute()
        {
            if (_moveCoroutine != null)
                return;
            
            // An obstacle that has already been moved away ignores further runs until it is
            // returned.
            if (!IsInBlockingState)
                return;
            
            _moveCoroutine = StartCoroutine(RemoveObstacleCoroutine());
        }
        
        private IEnumerator RemoveObstacleCoroutine()
        {
            var distance = Vector2.Distance(_movePos, _initialPos);
            var removeDuration = distance / SpeedRemove;
            
            var tween = transform.DOMove(_movePos, removeDuration);
            // The shake is not awaited and lasts a little shorter than the move.
            transform.DOShakeRotation(removeDuration / 1.2f, Vector3.one, 10);
            
            yield return new WaitWhile(() => tween.IsActive() && tween.IsPlaying());
            
            _moveCoroutine = null;
            // Blocking is cleared only after the move ends, so the obstacle counts as blocking
            // throughout its removal.
            IsInBlockingState = false;
        }
        
        /// <summary>
        /// Editor gizmo marking the target point relative to the object's current position.
        /// </summary>
        void OnDrawGizmos() {
            
            Vector2 pos = transform.position;
            var endPoint = pos + MovePointRelative;
            
            Gizmos.color = UnityEngine.Color.blue;
            
            Gizmos.DrawSphere(endPoint, 0.2f);
        }
    }
}
