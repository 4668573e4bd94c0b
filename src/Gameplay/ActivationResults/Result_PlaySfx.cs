/*
 * Result that plays the clip set on the attached AudioSource. ExecuteImmediately is empty, so
 * replaying saved state at scene start makes no sound.
 */
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    [RequireComponent(typeof(AudioSource))]
    public class Result_PlaySfx : AbstractActivationResult
    {
        private AudioSource _audioSource;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
        }

        public override void Execute()
        {
            if(_audioSource == null)
                return;
            
            _audioSource.Play();
        }

        public override void ExecuteImmediately()
        {
        }
    }
}
