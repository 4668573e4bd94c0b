/*
 * Plays the click sound once on every value change of the required Toggle. This includes changes
 * made from code after Awake.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleAudioSource : MonoBehaviour
    {
        public AudioClip ClickSfx;

        private Toggle _toggle;
        private SoundService _soundService;
        
        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
            _toggle.onValueChanged.AddListener(OnValueChanged);
            
            _soundService = GameManager.Instance.SoundService;
        }

        private void OnValueChanged(bool v)
        {
            _soundService.PlayOneShot(ClickSfx);
        }
    }
}
