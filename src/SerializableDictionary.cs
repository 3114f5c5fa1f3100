/*
 * Lets Unity serialize a dictionary by copying its pairs into parallel key and value arrays before
 * saving. After loading, it rebuilds the dictionary from those arrays.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine.Serialization;
using UnityEngine;

public abstract class SerializableDictionary<K,V> : ISerializationCallbackReceiver
{
    [SerializeField] private K[] keys;
    
    [SerializeField] private V[] values;
    
    public Dictionary<K,V> dictionary;

    /// <summary>
    /// Factory that gives a subclass an empty dictionary, because a plain new T() leaves the field
    /// null.
    /// </summary>
    public static T New<T>() where T : SerializableDictionary<K,V>, new() {
        T newSerializableDictionary = new T();
        newSerializableDictionary.dictionary = new Dictionary<K, V>();
        return newSerializableDictionary;
    }
    
    public void OnAfterDeserialize()
    {
        var c = keys.Length;
        dictionary = new Dictionary<K,V>(c);
        for (int i = 0; i < c; i++)
        {
            // The indexer overwrites, so a repeated key keeps its last value. The values array
            // must be at least as long as the keys array.
            dictionary[keys[i]] = values[i];
        }
        
        // Drops the arrays so the dictionary is the only live copy until the next
        // OnBeforeSerialize.
        keys = null;
        values = null;
    }

    public void OnBeforeSerialize()
    {
        if (dictionary == null)
        {
            dictionary = new Dictionary<K, V>();
        }
        
        var c = dictionary.Count;
        keys = new K[c];
        values = new V[c];
        var i = 0;
        foreach (var kvp in dictionary)
        {
            keys[i] = kvp.Key;
            values[i] = kvp.Value;
            i++;
        }
    }
}
