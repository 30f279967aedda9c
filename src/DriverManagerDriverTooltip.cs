/*
 * Gives the tooltip the driver or car bound to the sibling EquipmentRenderer, or null, which means
 * no tooltip, when that component is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriverManagerDriverTooltip : AbstractTooltipComponent
{
    override protected object GetTooltipData()
    {
        EquipmentRenderer equipmentRenderer = GetComponent<EquipmentRenderer>();
        if (equipmentRenderer != null)
        {
            return equipmentRenderer.driverOrCarInstance;
        }

        return null;
    }
}
