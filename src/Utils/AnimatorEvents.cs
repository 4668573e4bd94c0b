/*
 * Public entry points for animation events: forwarding a string tag to listeners, setting a
 * sorting order and playing a one-shot sound. The sorting and sound methods use the assigned
 * related component first, otherwise one on the same object, and do nothing if neither exists.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace _Project._Scripts.Utils
{
    public class AnimatorEvents : MonoBehaviour
    {
        [HideInInspector]
        public AnimationSyncEvent AnimatorSyncEvent = new AnimationSyncEvent();
        
        /// <summary>
        /// Static, so setting it mutes animation sounds for every instance at once.
        /// </summary>
        public static bool MuteAnimationSfx;

        public SortingGroup RelatedSortingGroup;
        public AudioSource RelatedAudioSource;

        public void InvokeSyncEvent(string eventTag)
        {
            AnimatorSyncEvent.Invoke(eventTag);
        }

        public void SetSortingGroupOrder(int order)
        {
            if (RelatedSortingGroup)
            {
                RelatedSortingGroup.sortingOrder = order;
                return;
            }
            
            var rootGroup = GetComponent<SortingGroup>();
            if (rootGroup)
            {
                rootGroup.sortingOrder = order;
            }
        }

        public void PlaySfx(AudioClip clip)
        {
            if (MuteAnimationSfx)
                return;
            
            if (RelatedAudioSource)
            {
                RelatedAudioSource.PlayOneShot(clip);
                return;
            }
            
            var rootAudio = GetComponent<AudioSource>();
            if (rootAudio)
            {
                rootAudio.PlayOneShot(clip);
            }
        }
    }
}
