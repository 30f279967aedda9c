/*
 * Parses text into a header row of column names and rows of string cells, splitting lines on CRLF
 * and cells on a separator that defaults to "|". Cells are read by row index and column name, and
 * null comes back when the row, column or cell is missing. A row can also be read as a
 * column-to-value dictionary. RemoveEntriesWithNo filters out rows lacking a value in one column.
 */
using System;
using System.Collections.Generic;

public class CSVTable
{
    const string DEFAULT_SEPARATOR = "|";

    /// <summary>
    /// Header names in column order; a cell's position in a row matches its column's position here.
    /// </summary>
    List<string> columnKeyNames = new List<string>();
    /// <summary>
    /// Data rows after the header; each row has as many cells as its line split into, which can
    /// differ from the header count.
    /// </summary>
    List<List<string>> values = new List<List<string>>();

    public CSVTable(string data, string separator = DEFAULT_SEPARATOR)
    {
        ParseData(data, separator);
    }

    public int Count
    {
        get
        {
            return values.Count;
        }
    }

    /// <summary>
    /// Removes each row whose cell in the named column is null, empty or past the row's end; an
    /// unknown column name leaves the table unchanged.
    /// </summary>
    public void RemoveEntriesWithNo(string field)
    {
        int index = columnKeyNames.IndexOf(field);
        if(index == -1) return;
        
        // Rows are collected first and removed in a second pass, so values is not modified while
        // the first loop indexes through it.
        List<List<string>> toBeRemoved = new List<List<string>>();
        for(int i = 0; i < values.Count; i++)
        {
            List<string> entry = values[i];
            if(entry.Count <= index) {
                toBeRemoved.Add(entry);
                continue;
            }

            if(String.IsNullOrEmpty(entry[index])) toBeRemoved.Add(entry);
        }
        for(int i = 0; i < toBeRemoved.Count; i ++)
        {
            values.Remove(toBeRemoved[i]);
        }
    }

    /// <summary>
    /// Each row becomes a new dictionary, and dictionaries compare by reference, so rows with
    /// identical content are all kept in the set.
    /// </summary>
    public HashSet<Dictionary<string, string>> getAllRows()
    {
        HashSet<Dictionary<string, string>> result = new HashSet<Dictionary<string, string>>();
        for(int i = 0; i < Count; i++)
        {
            result.Add(getRow(i));
        }
        return result;
    }

    /// <summary>
    /// Missing cells become null values; a header naming the same column twice makes Dictionary.Add
    /// throw.
    /// </summary>
    public Dictionary<string, string> getRow(int index)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        foreach (string columnKeyName in columnKeyNames)
        {
            result.Add(columnKeyName, getValueAt(columnKeyName, index));
        }

        return result;
    }

    public string getValueAt(string columnName, int rowIndex)
    {
        return getValueAt(rowIndex, columnName);
    }

    public string getValueAt(int rowIndex, string columnName)
    {
        // Only row indexes at or past the end return null; a negative index reaches the list
        // indexer.
        if (values == null ||
            values.Count == 0)
            return null;
        else if (values.Count <= rowIndex)
            return null;
        else
        {
            List<string> row = values[rowIndex];
            if (row == null ||
                row.Count == 0)
                return null;
            else
            {
                 // get field index
                int fieldIndex = columnKeyNames.IndexOf(columnName);
                if (fieldIndex == -1)
                    return null;
                else if (row.Count <= fieldIndex)
                    return null;
                else
                    return values[rowIndex][fieldIndex];
            }
        }
    }

    /// <summary>
    /// Parses CSV data into the table.
    /// Retains existing columns and re-writes values.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="separator">Separator.</param>
    public void ParseData(string data, string separator = DEFAULT_SEPARATOR)
    {
        // Null or empty data returns before anything is cleared, so the previous table stays as it
        // was.
        if (string.IsNullOrEmpty(data))
            return;

        // Any other data replaces both the column names and all rows.
        columnKeyNames.Clear();
        values.Clear();

        // Only CRLF ends a line, so a trailing CRLF adds a last row holding one empty cell; e.g.
        // "a|b\r\n1|2\r\n" gives rows ["1","2"] and [""].
        string[] lines = data.Split(new string[] { "\r\n" }, StringSplitOptions.None);

        // The first line is always taken as the header, even when it is the only line.
        columnKeyNames.AddRange(lines[0].Split(new string[] { separator }, StringSplitOptions.None));

        for (int i = 1; i < lines.Length; i ++)
        {
            List<string> lineValues = new List<string>();
            lineValues.AddRange(lines[i].Split(new string[] { separator }, StringSplitOptions.None));
            values.Add(lineValues);
        }
    }
}
