/// <summary>
/// Defines race types; the only one, REACH_FINISH_LINE_FIRST, has value 0.
/// </summary>
public enum RaceType
{
    REACH_FINISH_LINE_FIRST,
}
