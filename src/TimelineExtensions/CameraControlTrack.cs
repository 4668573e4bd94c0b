/*
 * Timeline track for camera clips; its bound CameraControlsModule reaches each behaviour as
 * playerData.
 */
using _Project._Scripts.Gameplay.UI;
using UnityEngine;
using UnityEngine.Timeline;

namespace _Project._Scripts.TimelineExtensions
{
    [TrackClipType(typeof(CameraControlAsset))]
    [TrackBindingType(typeof(CameraControlsModule))]
    public class CameraControlTrack : TrackAsset
    {
    }
}
