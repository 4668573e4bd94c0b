/*
 * Binds a toggle to the dark color scheme setting. Awake shows the saved value before subscribing,
 * so loading the value does not save or reapply anything. A change saves the common data and
 * reapplies the scheme to the main menu or the current level.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.Settings
{
    public class ColorControl : MonoBehaviour
    {
        public Toggle ToggleControl;

        private GameManager _gm;
        
        private void Awake()
        {
            _gm = GameManager.Instance;

            ToggleControl.isOn = _gm.ProfileService.CommonGameData.Settings.IsDarkColorScheme;
            ToggleControl.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool value)
        {
            _gm.ProfileService.CommonGameData.Settings.IsDarkColorScheme = value;
            _gm.ProfileService.SaveCommonData();
            
            // A level number of -1 is treated as the main menu. Any other value targets the
            // LevelController in the scene.
            if (_gm.SceneService.CurrentLevelNumber == -1)
            {
                FindObjectOfType<MainMenuController>().ApplyColorScheme();
            }
            else
            {
                FindObjectOfType<LevelController>().SetSceneColorScheme();
            }
        }
    }
}
