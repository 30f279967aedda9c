using UnityEngine;

[System.Serializable]
public class HashSetRace : SerializableHashSet<RaceInstance>
{

}

[System.Serializable]
public class HashSetEvent : SerializableHashSet<EventInstance>
{

}

// defines the rules that constitute this event
[System.Serializable]
public class RaceInstance
{
    // race fluff data
    public string title;
    public string description;
    public CurrencyPackage rewards = new CurrencyPackage();
    public CurrencyPackage collectedRewards = new CurrencyPackage();

    // data set setting up the race --> this will be used by the raceManager 
    public RaceType raceType = RaceType.REACH_FINISH_LINE_FIRST;
    public MapMarkerDifficulty difficulty = MapMarkerDifficulty.EASY;
    public uint trackLength = 5;
    public static uint MIN_LENGTH = 100;
    public static uint MAX_LENGTH = 250;
    /// <summary>
    /// Counts the enemies plus one more driver, so the default 3 enemies gives 4.
    /// </summary>
    public int nrOfDrivers {
        get {
            return nrOfEnemies + 1;
        }
    }
    // in case we come from the calendar, we also need to pass the map marker index over, to properly
    // prepare the race manager. This should be left at -1, if the RaceInstance is free standing.
    public int mapMarkerIndex = -1;
    public int nrOfEnemies = 3;
    public bool hasShortcutTop = true;
    public bool hasShortcutBottom = true;

    /// <summary>
    /// Only the race type is set here; every other setting keeps its field default until changed.
    /// </summary>
    public RaceInstance(RaceType raceType) => this.raceType = raceType;
}
