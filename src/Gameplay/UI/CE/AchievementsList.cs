/*
 * Builds the scrollable achievements list. Awake spawns one AchievementPanel per achievement from
 * the profile service, lays the panels out in a slanted column, sizes the content and wires the
 * scrollbar. UpdateAchList refreshes every panel's locked state whenever the user profile changes.
 * Mouse wheel input moves the scrollbar, whose callback moves the content along the same slant.
 * SetMaterial passes a colour scheme to every material setter inside the panels.
 */
using System.Collections.Generic;
using _Project._Scripts.Core;
using _Project._Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.CE
{
    public class AchievementsList : MonoBehaviour, IUiMaterialSetter
    {
        public AchievementPanel PanelPrefab;
        public Scrollbar Scrollbar;

        public float ScrollSpeed = 10;

        public RectTransform ContentTransform;
        private const float ContentRotation = 0.26174998f;
            
        public float StartOffsetLeft = 40;
        public float ContentHeightOffset = 600;

        public Vector2 FirstPanelOffset = new Vector2(100, -50);
        
        private GameManager _gm;
        
        /// <summary>
        /// Panels are kept in achievement order; UpdateAchList and SetMaterial walk this list.
        /// </summary>
        private List<AchievementPanel> _achPanels = new List<AchievementPanel>();

        private ColorSchemeData _colorScheme;
        
        private void Awake()
        {
            _gm = GameManager.Instance;
            _gm.ProfileService.OnUserProfileChanged.AddListener(UpdateAchList);
            
            int i = 0;
            var achs = _gm.ProfileService.AchievementsList.Achievements;
            foreach (AchievementSO ach in achs)
            {
                AchievementPanel panel = Instantiate(PanelPrefab, ContentTransform);
                panel.SetAchievement(ach);
                _achPanels.Add(panel);
                
                var panelTransform = panel.GetComponent<RectTransform>();

                // A scheme is applied here only if SetMaterial ran before Awake; later calls reach
                // the panels through _achPanels.
                if (_colorScheme != null)
                foreach (IUiMaterialSetter setter in panel.GetComponentsInChildren<IUiMaterialSetter>())
                {
                    setter.SetMaterial(_colorScheme);
                }
                
                // Each row is shifted left by Mathf.Tan(ContentRotation) times the panel height,
                // so the column leans; row 0 sits at StartOffsetLeft.
                float handleX = StartOffsetLeft - i * Mathf.Tan(ContentRotation) * panelTransform.rect.height;

                // Rows step down by the panel height plus 10: with a height of 100, row 2 sits at
                // y = -220 before FirstPanelOffset is added.
                float handleY = -i * (panelTransform.rect.height + 10);
                Vector2 handlePos = FirstPanelOffset + new Vector2(handleX, handleY);
                var panelRect = panel.GetComponent<RectTransform>();

                // Anchoring at the top-left corner makes the positions above count from the
                // content's top edge.
                panelRect.anchorMin = panelRect.anchorMax = new Vector2(0, 1f);
                panelRect.anchoredPosition = handlePos;
                
                i++;
            }
            
            UpdateAchList();
            
            // Uses the prefab's height with the same 10-unit gap: 10 panels of height 100 give
            // 1100 - 600 = 500.
            float newContentHeight = i * (PanelPrefab.GetComponent<RectTransform>().rect.height + 10) - ContentHeightOffset;
            ContentTransform.sizeDelta = new Vector2(ContentTransform.sizeDelta.x,  newContentHeight);

            Scrollbar.onValueChanged.AddListener(OnScrollbarValueChanged);
        }

        private void OnDestroy()
        {
            GameManager.Instance.ProfileService.OnUserProfileChanged.RemoveListener(UpdateAchList);
        }

        private void UpdateAchList()
        {
            foreach (var achPanel in _achPanels)
            {
                bool unlocked = GameManager.Instance.ProfileService.IsAchievementUnlocked(achPanel.Data.name);
                achPanel.SetLocked(!unlocked);
            }
        }

        private void Update()
        {
            // The wheel delta is scaled by frame time and ScrollSpeed, then clamped to the
            // scrollbar's 0 to 1 range; setting value raises onValueChanged, which moves the
            // content.
            if (Mathf.Abs(Input.mouseScrollDelta.y) > 0)
            {
                Scrollbar.value = Mathf.Clamp(Scrollbar.value + Time.deltaTime * Input.mouseScrollDelta.y * ScrollSpeed, 0f, 1f);
            }
        }

        private void OnScrollbarValueChanged(float scrollValue)
        {
            // At value 1 the content sits at (0, 0). At value 0 it is lifted by its full height
            // and shifted right along the slant by the tangent times the height minus
            // ContentHeightOffset.
            float posY = ContentTransform.rect.height * (1 - scrollValue);
            float posX = Mathf.Tan(ContentRotation) * (ContentTransform.rect.height - ContentHeightOffset) * (1 - scrollValue);
            
            ContentTransform.anchoredPosition = new Vector2(posX, posY);
        }

        public void SetMaterial(ColorSchemeData colorScheme)
        {
            _colorScheme = colorScheme;
            foreach (var panel in _achPanels)
            foreach (IUiMaterialSetter setter in panel.GetComponentsInChildren<IUiMaterialSetter>())
            {
                setter.SetMaterial(colorScheme);
            }
        }
    }
}
