/*
 * Fills the tooltip title and description from the first key of a TraitSet, looking the trait up
 * through gameDataProvider.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageAbilityIconTooltipRenderer : TooltipRenderer
{
    [SerializeField]
    protected Text title;
    [SerializeField]
    protected Text description;

    override public void Render(object data)
    {
        // Data of any other type is ignored and leaves the texts unchanged.
        TraitSet traitSet = data as TraitSet;
        if (traitSet != null)
        {
            List<string> keys = traitSet.GetKeys();
            // Only the first key is shown, which fits the one-entry set built by
            // PageAbilityIconTooltip.
            string key = keys[0];
            int value = traitSet.GetValue(key);
            TraitEntry traitEntry = gameDataProvider.GetTraitFrom(key);
            title.text = "LVL: " + value + " " + traitEntry.name;
            description.text = traitEntry.description;
        }
    }
}
