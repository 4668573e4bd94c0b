/*
 * Copies the assigned track's title localization term into the child Localize component, at
 * runtime in Awake and in the editor whenever the inspector changes.
 */
using _Project._Scripts.Utils;
using I2.Loc;
using UnityEngine;

namespace _Project._Scripts.Gameplay.UI.CE
{
    public class MusicListItem : MonoBehaviour
    {
        public CollectionAudioSO TrackDataItem;

        private void Awake()
        {
            GetComponentInChildren<Localize>().mTerm = TrackDataItem.TitleTerm;
        }
        
        private void OnValidate()
        {
            // Skipped while no track is assigned in the inspector.
            if (TrackDataItem != null)
            {
                GetComponentInChildren<Localize>().mTerm = TrackDataItem.TitleTerm;
            }
        }
    }
}
