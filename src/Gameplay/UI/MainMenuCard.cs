/*
 * A main menu card that hides its cover sprite once the card's id, taken from its image sprite's
 * name, appears in the current profile's collected cards. The check reruns on every profile
 * change. The card raises OnClick for every click except the second click of a double click.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace _Project._Scripts.Gameplay.UI
{
    public class MainMenuCard : MonoBehaviour, IPathScrollItem, IPointerClickHandler
    {
        public UnityEvent OnClick { get; } = new UnityEvent();
        public SpriteRenderer CardImage;
        public SpriteRenderer CardCoverImage;
        public Transform Transform => transform;

        public float CurrentPathDistance { get; set; }

        private void Awake()
        {
            GameManager.Instance.ProfileService.OnUserProfileChanged.AddListener(UpdateCardState);
            UpdateCardState();
        }

        private void UpdateCardState()
        {
            string cardId = CardImage.sprite.name;
            bool isCollected = GameManager.Instance.ProfileService.CurrentProfile.CollectedCards.Contains(cardId);
            CardCoverImage.gameObject.SetActive(!isCollected);
        }

        private void OnDestroy()
        {
            // Removes the listener added in Awake so that profile changes no longer reach a
            // destroyed card.
            GameManager.Instance.ProfileService.OnUserProfileChanged.RemoveListener(UpdateCardState);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A clickCount of 2 marks the second click of a double click, so single clicks and
            // third clicks both invoke OnClick.
            if (eventData.clickCount!=2)
                OnClick.Invoke();
        }
    }
}
