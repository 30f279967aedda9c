/*
 * Tags vehicle slots with Description keys; NONE's key is null and SUPPORT's is "operator".
 */
using System.ComponentModel;

[System.Serializable]
public enum VehicleSlot
{
    [Description(null)] NONE,
    [Description("wheels")] WHEELS, 
    [Description("shotgun")]SHOTGUN, 
    [Description("operator")]SUPPORT
}
