/*
 * Result that shows the next sprite from Sprites on TargetRenderer each run, starting with the
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_NextSprite : AbstractActivationResult
    {
        public List<Sprite> Sprites = new List<Sprite>();
        public SpriteRenderer TargetRenderer;
        
        
        private int _currentIndex = -1;
        
        public override void Execute()
        {
            _currentIndex++;

            // The index keeps growing past the end, so once the last sprite is shown, later runs
            // leave it in place and the list never loops.
            if (_currentIndex >= Sprites.Count)
                return;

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
