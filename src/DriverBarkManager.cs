/*
 * Parses bark rows from string dictionaries into CharacterBarkEntry records. DriverBarkManager
 * hands out random remarks that match a bark type and a unit type. The manager works on its own
 * copy of the entry list, so drawing entries does not remove anything from the list passed in.
 */
using System.Collections.Generic;

[System.Serializable]
public class CharacterBarkEntry
{
    public string uid;
    public string unitType;
    public BARK_TYPE type;
    public string text;

    public CharacterBarkEntry(Dictionary<string, string> rawData)
    {
        uid = UnityExtension.ExtractString(rawData, "uid");
        // The unit type is read from the "class" column and later compared with UnitType
        // descriptions.
        unitType = UnityExtension.ExtractString(rawData, "class");
        text = UnityExtension.ExtractString(rawData, "text");
        string type = UnityExtension.ExtractString(rawData, "type");
        // A type string matching none of these cases leaves type at BARK_TYPE's default value.
        switch (type)
        {
            case "bad":
                this.type = BARK_TYPE.BAD;
                break;
            case "box":
                this.type = BARK_TYPE.BOX;
                break;
            case "box_special":
                this.type = BARK_TYPE.BOX_SPECIAL;
                break;
            case "good":
                this.type = BARK_TYPE.GOOD;
                break;
            case "neutral":
                this.type = BARK_TYPE.NEUTRAL;
                break;
        }
    }
}

public class DriverBarkManager
{
    public List<CharacterBarkEntry> allEntries = new List<CharacterBarkEntry>();

    public DriverBarkManager(List<CharacterBarkEntry> allEntries)
    {
        // Copies the list so that entries removed by GetEntry do not disappear from the caller's
        // list.
        this.allEntries = new List<CharacterBarkEntry>(allEntries);
    }

    /// <summary>
    /// Each returned entry is removed from this manager's copy of the pool, so a remark is never
    /// repeated within a race. Once the pool is used up, the method returns null.
    /// </summary>
    public CharacterBarkEntry GetEntry(BARK_TYPE type, UnitType unitType)
    {
        // The unit type matches when its GetDescription text equals the entry's "class" string
        // exactly.
        List<CharacterBarkEntry> allBarksByClassAndType = allEntries.FindAll(barkEntry => barkEntry.type == type && barkEntry.unitType == unitType.GetDescription());
        if (allBarksByClassAndType.Count > 0)
        {
            CharacterBarkEntry random = allBarksByClassAndType.RandomItem<CharacterBarkEntry>();
            allEntries.Remove(random);
            return random;
        }
        return null;
    }
}
