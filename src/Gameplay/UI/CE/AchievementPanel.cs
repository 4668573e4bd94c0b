/*
 * Shows one achievement entry. SetAchievement binds an AchievementSO and its localization terms,
 * and SetLocked then uses that bound data to swap the background, icon and text colour between the
 * locked and unlocked looks.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using _Project._Scripts.Utils;

namespace _Project._Scripts.Gameplay.UI.CE
{
    public class AchievementPanel : MonoBehaviour
    {
        public Image Image;
        
        public Image BgImage;
        public Sprite LockedBG;
        public Sprite UnlockedBG;

        public AchievementSO Data { get; private set; }

        public Localize Title;
        public Localize Description;
        
        public void SetAchievement(AchievementSO ach)
        {
            Data = ach;
            // Without a Sprite on the achievement, the prefab's current icon stays.
            if (ach.Sprite)
            {
                Image.sprite = ach.Sprite;
            }

            Title.Term = ach.name;
            // For an asset named "FirstWin", the title term is "FirstWin" and the description term
            // is "FirstWin_desc".
            Description.Term = ach.name + "_" + "desc";
        }

        public void SetLocked(bool isLocked)
        {
            BgImage.sprite = isLocked ? LockedBG : UnlockedBG;
            // Reads Data, so SetAchievement must have run first.
            Image.sprite = isLocked ? Data.LockedSprite : Data.Sprite;
            foreach (TextMeshProUGUI text in GetComponentsInChildren<TextMeshProUGUI>())
            {
                text.color = isLocked ? Color.white : Color.black;
            }
        }
    }
}
