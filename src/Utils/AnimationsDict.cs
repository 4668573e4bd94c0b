/*
 * Closes the generic serializable dictionary over string keys and AnimationSO values, so a field
 * can be declared with one concrete type.
 */
using System;

namespace _Project._Scripts.Utils
{
    [Serializable]
    public class AnimationsDict : UnitySerializedDictionary<string, AnimationSO>
    {
    }
}
