/*
 * Timeline track for teleport clips; the bound Transform reaches each TeleportBehaviour as
 * playerData.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace _Project._Scripts.TimelineExtensions
{
    [Serializable]
    [TrackClipType(typeof(TeleportAsset))]
    [TrackBindingType(typeof(Transform))]
    public class TeleportTrack : TrackAsset
    {
        public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
            base.GatherProperties(director, driver);
        }
    }
}
