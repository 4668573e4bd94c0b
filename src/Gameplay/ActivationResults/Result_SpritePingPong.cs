/*
 * Result that walks TargetRenderer back and forth through Sprites, one step per run. It bounces
 * off each end without showing the end sprite twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_SpritePingPong : AbstractActivationResult
    {
        public List<Sprite> Sprites = new List<Sprite>();
        public int InitialIndex;
        public bool InverseDirection;
        public SpriteRenderer TargetRenderer;

        private int _currentIndex = -1;

        private void Awake()
        {
            // InitialIndex is the position before the first step, so the first run shows its
            // neighbour, not InitialIndex itself.
            _currentIndex = InitialIndex;
        }

        public override void Execute()
        {
            if (InverseDirection)
            {
                _currentIndex--;

                if (_currentIndex < 0)
                {
                    _currentIndex += 2;
                    InverseDirection = !InverseDirection;
                }
            }
            else
            {
                _currentIndex++;

                // Stepping past an end moves back two and flips direction: with 4 sprites,
                // starting forward from index 2, runs show 3, 2, 1, 0, 1, 2.
                if (_currentIndex >= Sprites.Count)
                {
                    _currentIndex -= 2;
                    InverseDirection = !InverseDirection;
                }
            }

            // The clamp covers a one-sprite list, where the bounce lands outside the list: index 0
            // forward becomes 1, then -1, and is clamped back to 0.
            _currentIndex = Mathf.Clamp(_currentIndex, 0, Sprites.Count - 1);
            TargetRenderer.sprite = Sprites[_currentIndex];
        }
        
        /// <summary>
        /// In the editor, fills in the first SpriteRenderer on this object or its children when
        /// none is set.
        /// </summary>
        private void OnValidate()
        {
            if (TargetRenderer == null)
            {
                TargetRenderer = GetComponentInChildren<SpriteRenderer>();
            }
        }
    }
}
