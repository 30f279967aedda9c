/*
 * Lists two skin colors, each tagged with a lowercase Description string.
 */
using System.ComponentModel;

public enum SkinColor
{
    [Description("white")] WHITE,
    [Description("black")] BLACK
}
