using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for table rows, numbers, lists and game objects; the list ones draw from
/// UnityEngine.Random.
/// </summary>
public static class UnityExtension
{
    public static int Min(this int value, int other)
    {
        return value < other ? value : other;
    }

    /// <summary>
    /// A negative value gives 0, so the result can be added to a uint.
    /// </summary>
    public static uint Min(this int value, uint other)
    {
        if (value < 0) return 0;
        return (uint)value < other ? (uint)value : other;
    }

    public static int Max(this int value, int other)
    {
        return value > other ? value : other;
    }

    /// <summary>
    /// The row's text in that column, "" where the column is missing or empty.
    /// </summary>
    public static string ExtractString(Dictionary<string, string> row, string column)
    {
        string value;
        if (row.TryGetValue(column, out value) && value != null) return value;
        return "";
    }

    /// <summary>
    /// The column's number, 0 where there is none.
    /// </summary>
    public static int ExtractInt(Dictionary<string, string> row, string column)
    {
        int value;
        int.TryParse(ExtractString(row, column), out value);
        return value;
    }

    /// <summary>
    /// default(T) when the list is empty.
    /// </summary>
    public static T RandomItem<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0) return default(T);
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Shuffles in place. Taking an IList makes calls on lists and arrays bind here rather than to
    /// Enumerable.Shuffle, which returns a shuffled copy.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    public static List<T> GetShuffled<T>(this IList<T> list)
    {
        List<T> shuffled = new List<T>(list);
        shuffled.Shuffle();
        return shuffled;
    }

    public static List<T> Clone<T>(this List<T> list)
    {
        return new List<T>(list);
    }

    public static int CountNulls<T>(this T[] array) where T : class
    {
        int count = 0;
        foreach (T element in array)
        {
            if (element == null) count++;
        }
        return count;
    }

    /// <summary>
    /// The transforms of the object's children, in order.
    /// </summary>
    public static List<Transform> GetChildren(this GameObject gameObject)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            children.Add(gameObject.transform.GetChild(i));
        }
        return children;
    }

    public static void RemoveChildren(this GameObject gameObject)
    {
        foreach (Transform child in gameObject.GetChildren())
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
