/*
 * Prepares scrolling for a rail of cards laid out as child objects along a PathCreator path. Awake
 * measures how far the first and last children sit along the path. Update picks a scroll input
 * from a drag or the wheel and stops any running scroll-to coroutine once input arrives.
 */
using System;
using DG.Tweening;
using PathCreation;
using UnityEngine;
using UnityEngine.UI;
using _Project._Scripts.Core;

namespace _Project._Scripts.Gameplay.UI
{
    public class CardsCollectionController: MonoBehaviour
    {
        public PathScroll CardsRail;
        public float DragSpeed = 5;
        public float MaxScrollMargin;

        private GameManager _gm;

        private float _currentScroll;
        private float _maxScroll;
        private Coroutine _scrollToCoroutine;
        private PathCreator _path;
        private Vector3 _initialPos;

        private void Awake() {
            _gm = GameManager.Instance;
           
            _path = GetComponent<PathCreator>();
            _initialPos = transform.position;
            
            // There must be at least one child. The first and last children in hierarchy order
            // mark the ends of the rail.
            var firstCardPos = transform.GetChild(0).position;
            var lastCardPos = transform.GetChild(transform.childCount - 1).position;
            
            var minDistanceAlongPath = _path.path.GetClosestDistanceAlongPath(firstCardPos);
            var maxDistanceAlongPath = _path.path.GetClosestDistanceAlongPath(lastCardPos);

            _currentScroll = 0;
            // The scroll range is the path distance between the two end cards plus
            // MaxScrollMargin. For example, ends at 2 and 14 with a margin of 1 give 13.
            _maxScroll = maxDistanceAlongPath - minDistanceAlongPath + MaxScrollMargin;
        }

        private void Update() {
            var axis = 0f;
            // A drag takes priority and uses horizontal mouse motion times DragSpeed. Otherwise
            // the wheel's vertical delta is used.
            if(_gm.Input.IsDragging) {
                axis = Input.GetAxis("Mouse X") * DragSpeed;
            } else if(!float.Epsilon.Equals(Mathf.Abs(Input.mouseScrollDelta.y))) {
                axis = Input.mouseScrollDelta.y;
            }

            if(axis.Equals(0)) {
                return;
            }

            // User input stops any automatic scroll-to animation in progress.
            if(_scrollToCoroutine != null) {
                StopCoroutine(_scrollToCoroutine);
            }
        }
    }
}
