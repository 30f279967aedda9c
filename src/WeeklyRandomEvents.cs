/// <summary>
/// Lists weekly random events; the trailing COUNT equals 7, the number of members before it.
/// </summary>
public enum WeeklyRandomEvents
{
    NOTHING,
    PLAYA_CON,
    FUCKING_ECONOMY,
    RUSSIAN_IMPORT,
    NOTHING_GOOD_ON_TV,
    PREMIUM_GAS,
    BLONDES_ARE_IN_THIS_WEEK,

    COUNT,
}
