/*
 * Result that plays a random clip through the attached AudioSource from one of two lists. It can
 * skip its first run and can switch lists after each play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Gameplay.ActivationResults
{
    [RequireComponent(typeof(AudioSource))]
    public class Result_PlayRandomSfx : AbstractActivationResult
    {
        public bool SkipFirst = false;
        public bool UseSecondSoundsList;

        public List<AudioClip> Sounds;
        public List<AudioClip> Sounds2;
        public bool Sounds2First;
        
        private AudioSource _audioSource;
        private List<AudioClip> _clipsList;

        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
            // Sounds2First picks the starting list once in Awake.
            _clipsList = Sounds2First ? Sounds2 : Sounds;
        }

        AudioClip SelectClip()
        {
            // The int overload of Random.Range excludes the maximum, so any index from 0 to
            // Count-1 can be chosen.
            return _clipsList[Random.Range(0, _clipsList.Count)];
        }

        public override void Execute()
        {
            if (_audioSource == null || _clipsList.Count == 0)
                return;

            if (SkipFirst)
            {
                // SkipFirst is cleared here, so only the first qualifying run is silent.
                SkipFirst = false;
                return;
            }

            _audioSource.PlayOneShot(SelectClip());
            
            if (UseSecondSoundsList)
                _clipsList = _clipsList == Sounds ? Sounds2 : Sounds;
        }

        public override void ExecuteImmediately()
        {
        }
    }
}
