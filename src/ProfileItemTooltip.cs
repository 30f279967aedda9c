/*
 * Gives the sibling EquipmentRenderer's item instance as tooltip data, returning null, and so no
 * tooltip, when there is no renderer or no item.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileItemTooltip : AbstractTooltipComponent
{
    override protected object GetTooltipData()
    {
        EquipmentRenderer equipmentRenderer = GetComponent<EquipmentRenderer>();
        if (equipmentRenderer != null && equipmentRenderer.itemInstance != null)
        {
            return equipmentRenderer.itemInstance;
        }

        return null;
    }
}
