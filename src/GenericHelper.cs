using System;
using System.ComponentModel;
using System.Reflection;

/// <summary>
/// Enum helpers keyed on each member's Description text.
/// </summary>
public static class GenericHelper
{
    /// <summary>
    /// The member's Description text, or its name when it has none.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        FieldInfo field = value.GetType().GetField(value.ToString());
        DescriptionAttribute attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
        return attribute == null ? value.ToString() : attribute.Description;
    }

    /// <summary>
    /// The member whose description is the text, default(T) where none is.
    /// </summary>
    public static T MatchDescription<T>(this string text) where T : struct, Enum
    {
        T result;
        MatchDescription(text, out result);
        return result;
    }

    public static bool MatchDescription<T>(this string text, out T result) where T : struct, Enum
    {
        foreach (T member in GetAllEnumValues<T>())
        {
            if (member.GetDescription() == text)
            {
                result = member;
                return true;
            }
        }
        result = default(T);
        return false;
    }

    public static T[] GetAllEnumValues<T>() where T : struct, Enum
    {
        return Enum.GetValues<T>();
    }

    public static T GetRandomEnum<T>() where T : struct, Enum
    {
        T[] values = GetAllEnumValues<T>();
        return values[UnityEngine.Random.Range(0, values.Length)];
    }
}
