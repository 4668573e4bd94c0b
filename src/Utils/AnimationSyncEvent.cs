/*
 * A non-generic UnityEvent type carrying the string tag raised by AnimatorEvents.
 */
using UnityEngine.Events;

namespace _Project._Scripts.Utils
{
    public class AnimationSyncEvent : UnityEvent<string>
    {
    }
}
