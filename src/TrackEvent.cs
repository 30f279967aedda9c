/*
 * Serializable data for map events. An EventEntry holds texts, a chance value and a set of
 * choices. Each EventChoice has a dc value, an elite flag, trait names in bonusTraitsFrom, and
 * separate result lists for winning and losing. Each result lists typed rewards or penalties.
 * EventInstance ties an entry to a map difficulty and a marker index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventRewardOrPenalty
{
    public EventResultType type;

    /// <summary>
    /// The value is kept as a string whatever the result type.
    /// </summary>
    public string value;
}

[Serializable]
public class EventResult
{
    public string title = "";
    public string description = "";
    public int id = -1;
    public List<EventRewardOrPenalty> rewardsAndPenalties = new List<EventRewardOrPenalty>();
}

[Serializable]
public class EventChoice
{
    public string text = "";
    public int id = -1;
    public int dc = 20;
    public bool isEliteChoice = false;
    public List<EventResult> resultsWin = new List<EventResult>();
    public List<EventResult> resultsLose = new List<EventResult>();
    public List<string> bonusTraitsFrom = new List<string>();
}

[Serializable]
public class EventInstance
{
    public EventEntry eventEntry = null;
    public MapMarkerDifficulty difficulty = MapMarkerDifficulty.EASY;
    /// <summary>
    /// Stays -1 unless other code sets it, since the constructor leaves it alone.
    /// </summary>
    public int mapMarkerIndex = -1;

    public EventInstance(EventEntry eventEntry, MapMarkerDifficulty difficulty)
    {
        this.eventEntry = eventEntry;
        this.difficulty = difficulty;
    }
}


[Serializable]
public class EventEntry
{
    public string uid;
    public string title = "";
    public string description = "";
    public int chance = 0;
    public HashSetEventChoice choices = new HashSetEventChoice();
}
