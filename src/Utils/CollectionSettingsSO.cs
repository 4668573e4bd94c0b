/*
 * Asset mapping level numbers to collection-screen sprites; the empty subclass fixes the
 * dictionary's generic arguments so it can serve as a serialised field.
 */
using System;
using UnityEngine;

namespace _Project._Scripts.Utils
{
    [CreateAssetMenu(fileName = "CollectionSettings", menuName = "Hidden Aliens/Collection settings asset")]
    public class CollectionSettingsSO : ScriptableObject
    {
        public IntToSpriteDict LevelToCollectionScreen;
    }

    [Serializable]
    public class IntToSpriteDict : UnitySerializedDictionary<int, Sprite>
    {
    }
}
