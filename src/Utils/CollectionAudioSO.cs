/*
 * Asset data for one collection's audio: the music clip, a title term string and a
 * streaming-assets path.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace _Project._Scripts.Utils
{
    [CreateAssetMenu(fileName = "CollectionAudio", menuName = "Hidden Aliens/Collection audio asset")]
    public class CollectionAudioSO : ScriptableObject
    {
        [SerializeField] public AudioClip MusicClip;
        [SerializeField] public string TitleTerm;
        [SerializeField] public string StreamingAssetsPath;
    }
}
