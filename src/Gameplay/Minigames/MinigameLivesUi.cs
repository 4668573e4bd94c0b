/*
 * Shows a life count by coloring sprites in order: with 3 sprites and 2 lives, the first two are
 * active and the third inactive; zero or fewer lives dims them all.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.Minigames
{
    public class MinigameLivesUi : MonoBehaviour
    {
        public List<SpriteRenderer> LiveSprites;
        public Color ColorActive;
        public Color ColorInactive;

        public void SetLives(int currentLivesCount)
        {
            for (var i = 0; i < LiveSprites.Count; i++)
            {
                LiveSprites[i].color = (i + 1 <= currentLivesCount) ? ColorActive : ColorInactive;
            }
        }
    }
}
