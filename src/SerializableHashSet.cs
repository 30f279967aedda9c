/*
 * Set-like storage for Unity serialization, backed by a single list so the inspector can save it.
 * Add appends a value only after a linear IndexOf finds no equal value already stored, and both
 * AddRange overloads go through Add. Order of insertion is kept, so values are also reachable by
 * index.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;


/// <summary>
/// Why is there no hash set type that can be serialized?
/// </summary>
[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class HashSetString : SerializableHashSet<string>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class HashSetInt : SerializableHashSet<int>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class HashSetFloat : SerializableHashSet<float>
{
}

[System.Serializable]
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class HashSetObject : SerializableHashSet<object>
{
}

[System.Serializable]
public class SerializableHashSet<ValueType> : ISerializableHashSet
{
    [SerializeField] protected List<ValueType> values = new List<ValueType>();

    public int IndexOf(ValueType value)
    {
        return values.IndexOf(value);
    }

    public ValueType this[int index]
    {
        get { return values[index]; }
        set { values[index] = value; }
    }

    /// <summary>
    /// Returns false when the value is not present, and leaves the list unchanged.
    /// </summary>
    public bool Remove(ValueType value)
    {
        return values.Remove(value);
    }
    
    public void Add(ValueType value)
    {
        if (values.IndexOf(value) == -1)
        {
            values.Add(value);
        }
    }

    /// <summary>
    /// Duplicates are skipped one by one. Example: merging {1, 2} into {2, 3} yields 2, 3, 1.
    /// </summary>
    public void AddRange(SerializableHashSet<ValueType> range)
    {
        foreach (ValueType value in range.values)
        {
            Add(value);
        }
    }
    
    public void AddRange(List<ValueType> range)
    {
        foreach (ValueType value in range)
        {
            Add(value);
        }
    }
    
    public List<ValueType> GetValues()
    {
        return values.Clone();
    }

    public int Count
    {
        get { return values.Count; }
    }
    
    public void Clear()
    {
        values.Clear();
    }

    public string GetValueAsString(int index)
    {
        if (Count <= index)
        {
            return null;
        }
        
        return values[index].ToString();
    }

    /// <summary>
    /// Builds a new list from the stored values, so changes to the result do not reach this set.
    /// </summary>
    public List<ValueType> ToList()
    {
        return new List<ValueType>(values);
    }
}
