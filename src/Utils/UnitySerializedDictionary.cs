/*
 * Lets a Dictionary survive Unity serialization by mirroring it into two parallel lists. Before
 * saving, the lists are rebuilt from the entries. After loading, the entries are rebuilt from the
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace _Project._Scripts.Utils
{
    public abstract class UnitySerializedDictionary<TKey, TValue> :
        Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Entries at the same index in the two lists form one pair, and the inspector hides both
        /// lists.
        /// </summary>
        [SerializeField, HideInInspector] private List<TKey> _keyData = new();

        [SerializeField, HideInInspector] private List<TValue> _valueData = new();

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            Clear();
            // Stops at the shorter list, so an unpaired trailing key or value is dropped.
            for (var i = 0; i < _keyData.Count && i < _valueData.Count; i++)
            {
                // The indexer overwrites, so if a key appears twice the later value wins instead
                // of throwing.
                this[_keyData[i]] = _valueData[i];
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            _keyData.Clear();
            _valueData.Clear();
            foreach (var kvp in this)
            {
                _keyData.Add(kvp.Key);
                _valueData.Add(kvp.Value);
            }
        }
    }
}
