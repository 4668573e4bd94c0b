/*
 * Binds the music and effects sliders to the saved sound volumes. The saved values are loaded
 * before the listeners are added, so loading them applies nothing. Each slider change writes its
 * volume and calls ApplyGameSettings at once, so dragging a slider applies every intermediate
 * value.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI.Settings
{
    public class SoundControl : MonoBehaviour
    {
        public Slider MusicSlider;
        public Slider SfxSlider;

        private GameManager _gm;
        
        private void Awake()
        {
            _gm = GameManager.Instance;

            MusicSlider.value = _gm.ProfileService.CommonGameData.Settings.SoundSettings.MusicVolume;
            SfxSlider.value = _gm.ProfileService.CommonGameData.Settings.SoundSettings.SfxVolume;
            
            MusicSlider.onValueChanged.AddListener(OnMusicValueChanged);
            SfxSlider.onValueChanged.AddListener(OnSfxValueChanged);
        }

        private void OnSfxValueChanged(float newValue)
        {
            _gm.ProfileService.CommonGameData.Settings.SoundSettings.SfxVolume = newValue;
            _gm.ProfileService.ApplyGameSettings();
        }

        private void OnMusicValueChanged(float newValue)
        {
            _gm.ProfileService.CommonGameData.Settings.SoundSettings.MusicVolume = newValue;
            _gm.ProfileService.ApplyGameSettings();
        }
    }
}
