/*
 * Scrolls a row of child items along a PathCreator path. Awake measures distances along the path
 * for the zero point, the scroll-out point and each item, and stores each item's distance on the
 * item. Scroll shifts every item by the same delta and places it back onto the path.
 * _currentScroll follows the first item's distance. Scrolls that check constraints are refused
 * outside the range between _minScrollDistance and _zeroDistance. The scroll-in and scroll-out
 * coroutines split the whole offset across frames and skip the constraints.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathCreation;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI
{
    public class PathScroll : MonoBehaviour
    {
        public float MinScrollDistanceMargin;
        public Transform ZeroPoint;
        public Transform ScrollOutPoint;
        
        private List<IPathScrollItem> ScrollItems { get; set; }

        private PathCreator _path;

        private float _currentScroll;
        private float _zeroDistance;
        private float _minScrollDistance;
        private float _outDistance;
        
        private Coroutine _scrollToCoroutine;
        
        private void Awake()
        {
            _path = GetComponent<PathCreator>();

            ScrollItems = GetComponentsInChildren<IPathScrollItem>().ToList();
            // Points are projected onto the path with a closest-point lookup, so markers that sit
            // off the curve still give a distance.
            _zeroDistance = _path.path.GetClosestDistanceAlongPath(ZeroPoint.position);
            _outDistance = _path.path.GetClosestDistanceAlongPath(ScrollOutPoint.position);

            // At least one item is required, because ScrollItems[0] throws on an empty list.
            Vector3 firstItemPos = ScrollItems[0].Transform.position;
            Vector3 lastItemPos = ScrollItems[ScrollItems.Count - 1].Transform.position;
            float firstItemDistance = _path.path.GetClosestDistanceAlongPath(firstItemPos);
            float lastItemDistance = _path.path.GetClosestDistanceAlongPath(lastItemPos);

            _currentScroll = firstItemDistance;
            // The lower bound lets the last item travel to the zero point plus the margin. For
            // example, zero 10, first 10, last 40 and margin 2 give 10 - 30 + 2 = -18; at that
            // scroll the last item sits at 12.
            _minScrollDistance = _zeroDistance - (lastItemDistance - firstItemDistance) + MinScrollDistanceMargin;
            
            foreach (IPathScrollItem item in ScrollItems)
            {
                item.CurrentPathDistance = _path.path.GetClosestDistanceAlongPath(item.Transform.position);
            }
        }

        public void Scroll(float deltaX, bool validateConstraints = true)
        {
            if (Mathf.Abs(deltaX) < float.Epsilon)
            {
                return;
            }
            
            float newScroll = _currentScroll + deltaX;
            // A move that would reach or pass either bound is dropped entirely, not clamped. A
            // delta of exactly zero has already been ignored above.
            if (validateConstraints)
            {
                bool scrolledTooFar = newScroll <= _minScrollDistance;
                bool scrolledTooLittle = newScroll >= _zeroDistance;
                if (scrolledTooFar || scrolledTooLittle)
                {
                    return;
                }
            }

            _currentScroll = newScroll;
            foreach (IPathScrollItem item in ScrollItems)
            {
                item.CurrentPathDistance += deltaX;
                // EndOfPathInstruction.Stop pins items at the ends of the path instead of wrapping
                // them around.
                Vector2 newPos = _path.path.GetPointAtDistance(item.CurrentPathDistance, EndOfPathInstruction.Stop);
                item.Transform.position = newPos;
            }
            
            // Syncing makes 2D colliders on the moved items follow their new transforms before any
            // physics query later in the same frame.
            Physics2D.SyncTransforms();
        }

        public IEnumerator ScrollToAnimation(float targetScrollDistance, float scrollDuration)
        {
            // For example, current 10, target 30 and duration 1 give -20, so a 0.25 s frame moves
            // the items by +5. Each step is clamped to timeLeft, so the steps add up to the full
            // duration and the whole delta. A duration of 0 or less runs no frames and does not
            // move the items.
            float scrollDeltaAbsolute = _currentScroll - targetScrollDistance;
            float timeLeft = scrollDuration;
            while (timeLeft > 0)
            {
                float step = Mathf.Min(Time.deltaTime, timeLeft);
                timeLeft -= step;
                float deltaScroll = -scrollDeltaAbsolute * (step / scrollDuration);
                Scroll(deltaScroll, false);
                yield return null;
            }
        }

        public void ScrollOutInstantly()
        {
            // This jumps straight to the out distance in one unconstrained step.
            Scroll(_outDistance - _currentScroll, false);
        }

        public IEnumerator ScrollOutAnimation(float duration)
        {
            yield return ScrollToAnimation(_outDistance, duration);
        }

        public IEnumerator ScrollInAnimation(float duration)
        {
            yield return ScrollToAnimation(_zeroDistance, duration);
        }
    }
}
