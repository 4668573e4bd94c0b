/*
 * Fills a card-found panel with the card's face and cover sprites and with the current level
 * number read from SceneService.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using _Project._Scripts.Core;

namespace _Project._Scripts.Gameplay.UI
{
    public class CardFoundUi : MonoBehaviour
    {
        public Image CardImage;
        public Image CardCoverImage;
        public TextMeshProUGUI LvlNumberText;

        public void SetCard(ActivationResults.CardData cardData) {
            CardImage.sprite = cardData.CardImage;
            CardCoverImage.sprite = cardData.CardCoverImage;

            LvlNumberText.text = GameManager.Instance.SceneService.CurrentLevelNumber.ToString();
        }
    }
}
