/*
 * Finds the scene's AudioMaster once in Awake, registers with it on every enable, which resyncs
 * its playback position, and unregisters on disable; with no master present it does nothing.
 */
using UnityEngine;

namespace _Project._Scripts.Utils
{
    public class AudioSlave : MonoBehaviour
    {
        public AudioSource Source { get; private set; }
        private AudioMaster _master;

        private void Awake()
        {
            Source = GetComponent<AudioSource>();
            _master = FindObjectOfType<AudioMaster>();
        }

        private void OnEnable()
        {
            if (_master)
                _master.Add(this);
        }

        private void OnDisable()
        {
            if (_master)
                _master.Remove(this);
        }
    }
}
