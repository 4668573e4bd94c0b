/*
 * Draws a score as one digit sprite per renderer, and caches the GameManager at Start.
 */
using System.Collections.Generic;
using System.Linq;
using _Project._Scripts.Core;
using _Project._Scripts.Utils;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Minigames
{
    public class MinigameScore : MonoBehaviour
    {
        public IntToSpriteDict DigitToSprite;
        public List<SpriteRenderer> DisplayRenderers;

        private GameManager _gm;
        private int _score;
        

        private void Start()
        {
            _gm = GameManager.Instance;
        }
        public void SaveCurrentScore()
        {
            
        }

        public void Reset()
        {
            SetScore(0);
        }
        
        public void SetScore(int score)
        {
            // Pads the decimal digits with leading zeros up to the renderer count, then shows the
            // rightmost ones: 3 renderers show 7 as 007 and 1234 as 234.
            var digits = score.ToString().ToCharArray();
            while (digits.Length < DisplayRenderers.Count)
            {
                digits = digits.Prepend<char>('0').ToArray();
            }
            for (var i = 0; i < DisplayRenderers.Count; i++)
            {
                // Subtracting '0' turns the characters '0'..'9' into 0..9, so DigitToSprite needs
                // those keys.
                int digit = digits[digits.Length - DisplayRenderers.Count + i] - '0';
                DisplayRenderers[i].sprite = DigitToSprite[digit];
            }

        }
        
    
       
    }
}
