/*
 * In edit mode only, gives the SpriteRenderer on this object a random sprite from the list; an
 * empty list or play mode leaves it unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace _Project._Scripts.Utils
{
    public class RandomSpriteSetter : MonoBehaviour
    {
        public List<Sprite> PossibleSprites;

        public void Randomize()
        {
            if (Application.isPlaying)
                return;

            if (PossibleSprites.Count == 0)
                return;

            var sr = GetComponent<SpriteRenderer>();

            // The upper bound is exclusive, so indices run from 0 to Count - 1.
            var index = Random.Range(0, PossibleSprites.Count);
            sr.sprite = PossibleSprites[index];
        }
    }
}
