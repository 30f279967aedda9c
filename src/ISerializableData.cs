/// <summary>
/// Marks the models that are written into the save file.
/// </summary>
public interface ISerializableData
{
}
