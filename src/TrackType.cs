/// <summary>
/// Lists track types, with NONE as value 0 and the default.
/// </summary>
public enum TrackType
{
    NONE,
    START_LINE,
    FLAT,
    SLANTED_UP,
    SLANTED_DOWN,
    SHORTCUT_CAP_LEFT,
    SHORTCUT_CAP_RIGHT,
    FINISH_LINE,
}
