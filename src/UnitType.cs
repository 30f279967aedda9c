/*
 * Defines a single unit type, HOBO, tagged "hobo" by its Description.
 */
using System.ComponentModel;

[System.Serializable]
public enum UnitType
{
    [Description("hobo")] HOBO,
}
