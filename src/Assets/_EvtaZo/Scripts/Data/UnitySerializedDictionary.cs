/*
 * Lets a Dictionary survive Unity serialization by copying its entries into two parallel hidden
 * lists before saving, then rebuilding the dictionary from those lists after loading.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UnitySerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver {
    [SerializeField, HideInInspector]
    private List<TKey> keyData = new List<TKey>();

    [SerializeField, HideInInspector]
    private List<TValue> valueData = new List<TValue>();

    void ISerializationCallbackReceiver.OnAfterDeserialize() {
        this.Clear();

        // Pairs keys and values by index up to the length of the shorter list; a repeated key
        // keeps the later value because the indexer overwrites it.
        for (int i = 0; i < keyData.Count && i < valueData.Count; i++) {
            this[keyData[i]] = valueData[i];
        }
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize() {
        keyData.Clear();
        valueData.Clear();

        foreach (KeyValuePair<TKey, TValue> item in this) {
            keyData.Add(item.Key);
            valueData.Add(item.Value);
        }
    }

    public bool Contains(TKey key) {
        foreach (TKey item in keyData)
            if (object.Equals(item, key))
                return true;

        return false;
    }
}
