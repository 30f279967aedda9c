/// <summary>
/// Defines map marker kinds and difficulty levels numbered from 0 (EASY) to 2 (HARD).
/// </summary>
[System.Serializable]
public enum MapMarkerType
{
    RACE,
    EVENT,
    FISHING,
    BOSS
}

[System.Serializable]
public enum MapMarkerDifficulty
{
    EASY, MEDIUM, HARD,
}
