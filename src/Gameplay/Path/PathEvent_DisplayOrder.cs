/*
 * Path event that sets the sorting order of a passing follower's SortingGroup to DisplayOrder,
 * which changes which sprites it draws over. A follower without a SortingGroup is left as it is.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace _Project._Scripts.Gameplay.Path
{
    public class PathEvent_DisplayOrder : AbstractPathEvent
    {
        public int DisplayOrder;

        private PathFollower _follower;
        private float _currentWaitTime;

        public override void ApplyToFollower(PathFollower follower)
        {
            var sGroup = follower.GetComponent<SortingGroup>();
            if (sGroup != null)
            {
                sGroup.sortingOrder = DisplayOrder;
            }
        }
    }
}
