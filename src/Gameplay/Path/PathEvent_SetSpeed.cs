/*
 * Path event that uses DOTween to move a passing follower's Speed from its current value to
 * TargetSpeed over AccelerationTime seconds. Each step goes through the Speed setter, so the
 * animator follows.
 */
using DG.Tweening;
using PathCreation;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathEvent_SetSpeed : AbstractPathEvent
    {
        public float TargetSpeed;
        public float AccelerationTime;

        private PathFollower _follower;
        private float _currentWaitTime;

        public override void ApplyToFollower(PathFollower follower)
        {
            DOTween.To(()=> follower.Speed, x=> follower.Speed = x, TargetSpeed, AccelerationTime);
        }
    }
}
