/*
 * Keeps a set of registered AudioSlave sources and, on each registration, jumps the slave's
 * playback to the master source's current sample position so they play in step; adding the same
 * slave twice keeps one entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace _Project._Scripts.Utils
{
    public class AudioMaster : MonoBehaviour
    {
        public AudioSource Source { get; private set; }

        private readonly HashSet<AudioSlave> _slaves = new HashSet<AudioSlave>();

        public void Add(AudioSlave s)
        {
            _slaves.Add(s);
            if (!Source) Source = GetComponent<AudioSource>();
            s.Source.timeSamples = Source.timeSamples;
        }

        public void Remove(AudioSlave s)
        {
            _slaves.Remove(s);
        }

        private void Awake()
        {
            Source = GetComponent<AudioSource>();
        }
    }
}
