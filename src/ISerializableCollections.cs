/// <summary>
/// Exposes a dictionary's or set's entries as strings by index, from 0 to Count minus one.
/// </summary>
internal interface ISerializableDictionary
{
    string GetFieldAsString(int index);

    string GetValueAsString(int index);

    int Count { get; } 
}

internal interface ISerializableHashSet
{
    string GetValueAsString(int index);

    int Count { get; }
}
