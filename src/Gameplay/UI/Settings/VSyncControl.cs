/*
 * Binds a toggle to the VSync setting. The saved value is loaded before subscribing. Each change
 * updates ScreenSettings and calls ApplyGameSettings.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.Settings
{
    public class VSyncControl : MonoBehaviour
    {
        public Toggle Toggle;

        private GameManager _gm;
        
        private void Awake()
        {
            _gm = GameManager.Instance;

            Toggle.isOn = _gm.ProfileService.CommonGameData.Settings.ScreenSettings.IsVSyncOn;
            Toggle.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            _gm.ProfileService.CommonGameData.Settings.ScreenSettings.IsVSyncOn = isOn;
            _gm.ProfileService.ApplyGameSettings();
        }
    }
}
