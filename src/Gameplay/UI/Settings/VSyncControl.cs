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

        private void OnValueChanged(bool arg0)
        {
            _gm.ProfileService.CommonGameData.Settings.ScreenSettings.IsVSyncOn = arg0;
            _gm.ProfileService.ApplyGameSettings();
        }
    }
}
