using System.ComponentModel;

/// <summary>
/// Description strings hold lowercase slot keys. After NONE, seven members are body slots, the next
/// three vehicle parts, the last three cosmetics; numbering follows declaration order.
/// </summary>
[System.Serializable]
public enum ItemType
{
    NONE,
    [Description("head")] HEAD,
    [Description("body")] BODY,
    [Description("hat")] HAT,
    [Description("torso")] TORSO,
    [Description("legs")] LEGS,
    [Description("feet")] FEET,
    [Description("hands")] HANDS,

    [Description("class")] CLASS,
    [Description("frame")] FRAME,
    [Description("engine")] ENGINE,

    [Description("ornament")] ORNAMENT,
    [Description("flair")] FLAIR,
    [Description("tire")] TIRE
}
