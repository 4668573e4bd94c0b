/*
 * Result that enables or disables the attached AudioSource component on each run; disabling it
 * stops its playback.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    [RequireComponent(typeof(AudioSource))]
    public class Result_ToggleAudioLoop : AbstractActivationResult
    {
        private AudioSource _audioSource;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        public override void Execute()
        {
            _audioSource.enabled = !_audioSource.enabled;
        }
    }
}
