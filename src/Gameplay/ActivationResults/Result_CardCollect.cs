/*
 * Result that reports its card to the scene's LevelController and hides this object. The immediate
 * variant only hides the object, so a card restored from saved state is not reported again.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    public class Result_CardCollect : AbstractActivationResult
    {
        public CardData CardData;
        
        public override void Execute()
        {
            FindObjectOfType<LevelController>().OnCardFound(CardData);
            gameObject.SetActive(false);
        }
        
        public override void ExecuteImmediately()
        {
            gameObject.SetActive(false);
        }
    }

    [System.Serializable]
    public class CardData
    {
        public Sprite CardImage;
        public Sprite CardCoverImage;
    }
}
