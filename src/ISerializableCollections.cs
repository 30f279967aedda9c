/// <summary>
/// Callers read entries by index from 0 to Count - 1 and get each key and value back as text.
/// </summary>
internal interface ISerializableDictionary
{
    string GetFieldAsString(int iterator);

    string GetValueAsString(int iterator);

    int Count { get; } 
}

internal interface ISerializableHashSet
{
    string GetValueAsString(int iterator);

    int Count { get; }
}
