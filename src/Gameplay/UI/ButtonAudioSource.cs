/*
 * Plays the ClickSfx clip as a one-shot through the shared SoundService each time the Button on
 * the same object is clicked.
 */
using _Project._Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

namespace _Project._Scripts.Gameplay.UI
{
	[RequireComponent(typeof(Button))]
	public class ButtonAudioSource: MonoBehaviour
	{
		public AudioClip ClickSfx;
		
		private Button _button;
		private SoundService _soundService;

		private void Awake()
		{
			_button = GetComponent<Button>();
			_button.onClick.AddListener(OnButtonClick);
			// The service is cached here, so GameManager.Instance must already exist when this
			// object wakes.
			_soundService = GameManager.Instance.SoundService;
		}

		private void OnButtonClick()
		{
			_soundService.PlayOneShot(ClickSfx);
		}
	}
}
