/*
 * Driver profile page: the thumbnail list comes from the player's characters. After the base
 * redraw, it fills an optional grid with the name and value of each non-ability trait. UpdateBars
 * adds loyalty, experience and level to health. Selling unequips removable items, pays by level,
 * removes the character, and empties any elite slot it held before redrawing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DriverProfilePageManager : AbstractProfilePageManager
{
    [Header("Elite Manager")]
    [SerializeField] protected EliteMapManager eliteMapManager;

    [Header("Traits")]
    [SerializeField] protected GameObject traitGrid;
    [SerializeField] protected TraitEntryView traitGridView;

    public override void UpdateProfilePage(bool clearEverything)
    {
        base.UpdateProfilePage(clearEverything);

        TraitSet traits = selectedData.GetCombinedTraits();

        TraitSet nonAbilityTraits = gameDataProvider.FilterTraitsBy(traits, false);

        // The trait grid is optional; without it, only the base page is drawn.
        if (traitGrid != null)
        {
            traitGrid.RemoveChildren();
            foreach (string id in nonAbilityTraits.GetKeys())
            {
                TraitEntryView statView = Instantiate(traitGridView, traitGrid.transform);
                statView.Render(gameDataProvider.GetTraitFrom(id).name, nonAbilityTraits.GetValue(id));
            }
        }
    }

    protected override List<CharacterOrVehicleInstance> dataElements
    {
        get
        {
            return playerProfile.characters.GetValues().Cast<CharacterOrVehicleInstance>().ToList();
        }
    }

    public override void SellElement()
    {
        if (selectedData == null)
        {
            return;
        }
        CharacterInstance characterInstance = selectedData as CharacterInstance;
        UnequipAllSockets();
        // The cast assumes the selection is a CharacterInstance: a level 4 character pays 4 times
        // SELL_PRICE_PER_CHARACTER_LEVEL.
        playerProfile.cash += (uint)characterInstance.level * GameDataProvider.SELL_PRICE_PER_CHARACTER_LEVEL;
        playerProfile.characters.Remove(characterInstance);
        // Clears the first elite slot holding the sold character and refreshes the elite map; the
        // loop stops at that match.
        for (int i = 0; i < playerProfile.eliteCharacters.Length; i++)
        {
            if (playerProfile.eliteCharacters[i] == characterInstance)
            {
                playerProfile.eliteCharacters[i] = null;
                eliteMapManager.UpdateCharacters();
                break;
            }
        }
        // Wraps the index into the shortened list so selectedData stays valid.
        dataIndex = (int)Mathf.Repeat(dataIndex, dataElements.Count);
        UpdateProfilePage(true);
    }

    protected override void UpdateBars()
    {
        // Assumes every element is a CharacterInstance, since dataElements lists characters.
        CharacterInstance instance = selectedData as CharacterInstance;
        // Each bar fills by current over max; 30 of 40 health gives 0.75.
        healthBar.fillAmount = (float)instance.RemainingHealth / instance.MaxHealth;
        healthLabel.text = instance.RemainingHealth + " / " + instance.MaxHealth;

        loyaltyBar.fillAmount = (float)instance.Loyalty / instance.MaxLoyalty;
        loyaltyLabel.text = instance.Loyalty + " / " + instance.MaxLoyalty;

        experienceBar.fillAmount = (float)instance.Experience / instance.MaxExperience;
        experienceLabel.text = instance.Experience + " / " + instance.MaxExperience;

        levelLabel.text = instance.level.ToString();
    }
}
