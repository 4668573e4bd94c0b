/*
 * Result that moves TargetTransform with a DOTween jump tween along Direction by Length. While the
 * jump plays, it can move every SortingGroup under the target to another sorting layer or order.
 * The original sorting values are cached on the first run and written back from the tween's OnKill
 * callback. That callback runs when the tween is killed on completion or when the next Execute
 * cuts it short.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_JumpTween : AbstractActivationResult
    {
        public Transform TargetTransform;
        public Vector2 Direction;
        public float Length;
        public float JumpPower;
        public float Duration;
        public int JumpsCount;
        
        public bool ChangeSortingWhileAnimating;
        public int SortingOrderWhileAnimating;
        
        public bool ChangeLayerWhileAnimating = true;
        
        /// <summary>
        /// Sorting layer name given to each cached SortingGroup during the jump when
        /// ChangeLayerWhileAnimating is set.
        /// </summary>
        private string _animationLayerName = "AboveDefault";

        /// <summary>
        /// Original order and layer for each SortingGroup, used by the OnKill revert; both
        /// dictionaries are filled together.
        /// </summary>
        private Dictionary<SortingGroup, int> _sortGroupToSortingOrderDict = new Dictionary<SortingGroup, int>();
        private Dictionary<SortingGroup, string> _sortGroupToLayerNameDict = new Dictionary<SortingGroup, string>();
        
        private Sequence _tweener;
        
        public override void Execute()
        {
            // A jump still in progress is killed without completing, which runs its OnKill revert
            // before new values are applied.
            if (_tweener != null && _tweener.IsActive())
            {
                _tweener.Kill(false);
                _tweener = null;
            }

            // Caching runs only while the dictionary is empty, so it takes its values on the first
            // run with any SortingGroups. SortingGroups added under the target later are never
            // adjusted.
            if (_sortGroupToSortingOrderDict.Count == 0)
            {
                var sorts = TargetTransform.GetComponentsInChildren<SortingGroup>();
                foreach (var sort in sorts)
                {
                    //caching sorting order and layer of the object
                    _sortGroupToSortingOrderDict[sort] = sort.sortingOrder;
                    _sortGroupToLayerNameDict[sort] = sort.sortingLayerName;
                }
            }
            
            if (ChangeLayerWhileAnimating || ChangeSortingWhileAnimating)
            {
                _sortGroupToSortingOrderDict.Keys.ToList().ForEach(gr =>
                {
                    if (ChangeSortingWhileAnimating)
                        gr.sortingOrder = SortingOrderWhileAnimating;
                    if (ChangeLayerWhileAnimating)
                        gr.sortingLayerName = _animationLayerName;
                });
            }
            
            // The end point is measured from this component's transform, not TargetTransform. For
            // example, Direction (1,0) with Length 2 lands the target 2 units to the right of this
            // object wherever the target starts.
            var endPos = transform.position + new Vector3(Direction.x, Direction.y, 0) * Length;
            _tweener = TargetTransform.DOJump(endPos, JumpPower, JumpsCount, Duration);
            
            //reverting
            if (ChangeLayerWhileAnimating || ChangeSortingWhileAnimating)
            {
                // The revert is registered only when something was changed, and it reads the
                // values cached before the first jump.
                _tweener.OnKill(() =>
                {
                    _sortGroupToSortingOrderDict.Keys.ToList().ForEach(gr =>
                    {
                        if (ChangeSortingWhileAnimating)
                            gr.sortingOrder = _sortGroupToSortingOrderDict[gr];
                        if (ChangeLayerWhileAnimating)
                            gr.sortingLayerName = _sortGroupToLayerNameDict[gr];
                    });
                });
            }
        }
        
        /// <summary>
        /// Editor gizmo that draws the same start-to-end line Execute computes.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            var endPos = transform.position + new Vector3(Direction.x, Direction.y, 0) * Length;
            Gizmos.DrawLine(transform.position, endPos);
        }
    }
}
