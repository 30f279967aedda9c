/// <summary>
/// Lists map pages; HOME is first, so it has value 0 and is the default.
/// </summary>
public enum MapPage
{
    HOME,
    CHARACTER_MANAGER,
    CHARACTER_PROFILE,
    VEHICLE_PROFILE,
    SHOP,
    RACE_MANAGER,
}
