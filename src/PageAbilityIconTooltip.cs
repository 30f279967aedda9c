/*
 * Wraps the sibling PageAbilityIcon's trait name and level in a new one-entry TraitSet for the
 * tooltip. It returns null, and so no tooltip, until Render has set a trait name.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageAbilityIconTooltip : AbstractTooltipComponent
{
    override protected object GetTooltipData()
    {
        PageAbilityIcon pageAbilityIcon = GetComponent<PageAbilityIcon>();
        if (pageAbilityIcon != null && pageAbilityIcon.traitKeyname != null)
        {
            TraitSet traitSet = new TraitSet();
            traitSet.SetValue(pageAbilityIcon.traitKeyname, pageAbilityIcon.traitLevel);

            return traitSet;
        }

        return null;
    }
}
