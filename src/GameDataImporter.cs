using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Fills a GameDataProvider from the text tables in one folder (traits, items, names, events,
/// tracks and barks, each a ".txt" file in CSVTable's format). The art is not part of the data, so
/// every sprite key the tables name gets the same blank placeholder sprite.
/// </summary>
public static class GameDataImporter
{
    public static void Import(GameDataProvider provider, string folder)
    {
        HashSet<string> spriteKeys = new HashSet<string>();
        provider.PopulateTraits(ReadTable(folder, "traits"), spriteKeys);
        provider.PopulateItemCores(ReadTable(folder, "items"), spriteKeys);
        provider.PopulateNames(ReadTable(folder, "names"));
        provider.PopulateEvents(ReadTable(folder, "events"));
        provider.PopulateRaceTracks(ReadTable(folder, "tracks"));
        provider.PopulateWithDriverBarks(ReadTable(folder, "barks"));

        Sprite placeholder = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
        foreach (string key in spriteKeys)
        {
            provider.ALL_SPRITES.SetValue(key, placeholder);
        }
    }

    static CSVTable ReadTable(string folder, string table)
    {
        // The text goes in as it is: a trailing CRLF would add an empty row.
        return new CSVTable(File.ReadAllText(Path.Combine(folder, table + ".txt")));
    }
}
