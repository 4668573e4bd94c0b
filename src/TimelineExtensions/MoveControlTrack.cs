/*
 * Timeline track holding move clips; it declares no binding type.
 */
using UnityEngine.Timeline;

namespace _Project._Scripts.TimelineExtensions
{
    [TrackClipType(typeof(MoveControlAsset))]
    public class MoveControlTrack : TrackAsset
    {
    }
}
