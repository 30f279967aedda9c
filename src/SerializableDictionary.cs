/*
 * Dictionary-like storage for Unity serialization, kept as two parallel lists where keys[i] pairs
 * with values[i]. Every method that adds or removes changes both lists at the same index, so that
 * pairing always holds. Key lookups scan keys linearly with IndexOf, and a missing key returns
 * default(ValueType) rather than throwing. The named subclasses above fix the type arguments,
 * which lets the inspector show and save a concrete type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using UnityEngine;

/// <summary>
/// Why is there no dictionary type that can be serialized?
/// </summary>
[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class DictionaryStringString : SerializableDictionary<string, string>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class DictionaryStringInt : SerializableDictionary<string, int>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class DictionaryStringUint : SerializableDictionary<string, uint>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class DictionaryStringFloat : SerializableDictionary<string, float>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class DictionaryStringObject : SerializableDictionary<string, object>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class DictionaryFloatInt : SerializableDictionary<float, int>
{
}

[System.Serializable]
public class SerializableDictionary<KeyType, ValueType> : ISerializableDictionary
{
    [SerializeField] protected List<KeyType> keys = new List<KeyType>();
    [SerializeField] protected List<ValueType> values = new List<ValueType>();

    /// <summary>
    /// Replaces both lists with whatever Clone returns for the source's lists, discarding this
    /// instance's earlier contents.
    /// </summary>
    public void CloneFrom(SerializableDictionary<KeyType, ValueType> source)
    {
        keys = source.keys.Clone();
        values = source.values.Clone();
    }

    public SerializableDictionary<KeyType, ValueType> Clone()
    {
        SerializableDictionary<KeyType, ValueType> newDictionary = new SerializableDictionary<KeyType, ValueType>();
        newDictionary.CloneFrom(this);
        return newDictionary;
    }

    /// <summary>
    /// Keys stay unique: an existing key has its value overwritten in place, and a new key is
    /// appended to both lists. Example: SetValue("a", 1) followed by SetValue("a", 5) leaves Count
    /// at 1, with the value 5.
    /// </summary>
    public void SetValue(KeyType key, ValueType value)
    {
        int idx = keys.IndexOf(key);
        if (idx != -1)
        {
            values[idx] = value;
        }
        else
        {
            keys.Add(key);
            values.Add(value);
        }
    }

    public bool HasEntry(KeyType key)
    {
        return keys.IndexOf(key) != -1;
    }

    public void RemoveValue(KeyType key)
    {
        int idx = keys.IndexOf(key);
        if (idx == -1)
        {
            return;
        }

        keys.RemoveAt(idx);
        values.RemoveAt(idx);
    }

    /// <summary>
    /// A missing key returns default(ValueType), for example 0 for int, so an absent key and a
    /// stored zero look the same; call HasEntry to tell them apart.
    /// </summary>
    public ValueType GetValue(KeyType key)
    {
        int idx = keys.IndexOf(key);
        if (idx != -1)
        {
            return values[idx];
        }

        return default(ValueType);
    }

    /// <summary>
    /// Both getters return new lists built by ToList, so adding to or removing from the result does
    /// not change this dictionary.
    /// </summary>
    public List<ValueType> GetValues()
    {
        return values.ToList();
    }

    public List<KeyType> GetKeys()
    {
        return keys.ToList();
    }

    public int Count
    {
        get { return keys.Count; }
    }

    public void Clear()
    {
        keys.Clear();
        values.Clear();
    }

    /// <summary>
    /// The index accessors return null or the default only when index is at or past Count. Example:
    /// with 2 entries, index 2 gives null and index 1 gives the second key.
    /// </summary>
    public string GetFieldAsString(int index)
    {
        if (Count <= index)
        {
            return null;
        }

        return keys[index].ToString();
    }

    public string GetValueAsString(int index)
    {
        if (Count <= index)
        {
            return null;
        }

        return values[index].ToString();
    }

    public ValueType GetValue(int index)
    {
        if (Count <= index)
        {
            return default(ValueType);
        }

        return values[index];
    }
}
