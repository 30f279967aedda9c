/// <summary>
/// Lists facility states; DEMOLISHED, being first, has value 0 and so is the default.
/// </summary>
public enum FacilityType
{
    DEMOLISHED,
    AVAILABLE,
    GARAGE,
}
