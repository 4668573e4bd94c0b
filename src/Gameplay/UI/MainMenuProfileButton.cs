/*
 * Keeps the button label as a localized prefix followed by the current profile name, rebuilding it
 * when the profile changes and when the language changes. Awake subscribes to profile changes and
 * fills the label once, while the localization hook is attached only while the object is enabled.
 */
using _Project._Scripts.Core;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI
{
    public class MainMenuProfileButton : MonoBehaviour
    {
        private GameManager _gm;

        void Awake()
        {
            _gm = GameManager.Instance;
            _gm.ProfileService.OnUserProfileChanged.AddListener(OnUserProfileChanged);
            OnUserProfileChanged();
        }

        private void OnUserProfileChanged()
        {
            var userName = _gm.ProfileService.CurrentProfile.Name;
            var profileButtonTexLoc = LocalizationManager.GetTranslation("ui-profile-button");
            // Writes to the first TextMeshProUGUI found on this object or its children.
            var txt = GetComponentInChildren<TextMeshProUGUI>();
            txt.text = profileButtonTexLoc + " " + userName;
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnUserProfileChanged;
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnUserProfileChanged;
        }
    }
}
