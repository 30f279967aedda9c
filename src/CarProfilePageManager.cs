/*
 * Vehicle profile page: the thumbnail list comes from the player's vehicles. After the base
 * redraw, it lists the names of filtered traits whose description is "origin", ordered by
 * displaySort. Selling unequips removable items, pays per trait, removes the vehicle and keeps the
 * index in range.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CarProfilePageManager : AbstractProfilePageManager
{
    [Header("Traits")]
    [SerializeField] protected Text traitLabel;

    public override void UpdateProfilePage(bool clearEverything)
    {
        base.UpdateProfilePage(clearEverything);

        TraitSet traits = selectedData.GetCombinedTraits();

        traits = gameDataProvider.FilterTraitsBy(traits, false);
        traits = gameDataProvider.FilterTraitsBy(traits, false, false, true, false);
        List<TraitEntry> traitList = new List<TraitEntry>();
        foreach (string id in traits.GetKeys())
        {
            TraitEntry trait = gameDataProvider.GetTraitFrom(id);
            // Only traits whose description equals "origin" make it into the label.
            if (trait.description != "origin") continue;
            traitList.Add(trait);
        }
        traitList = traitList.OrderBy(trait => trait.displaySort).ToList();
        traitLabel.text = string.Join(" ", traitList.Select(x => x.name).ToArray());
    }

    protected override List<CharacterOrVehicleInstance> dataElements
    {
        get
        {
            // Builds a new list from the vehicle collection on every access, so each read reflects
            // the current vehicles.
            return playerProfile.vehicles.GetValues().Cast<CharacterOrVehicleInstance>().ToList();
        }
    }

    public override void SellElement()
    {
        if (selectedData == null)
        {
            return;
        }
        VehicleInstance vehicleInstance = selectedData as VehicleInstance;
        UnequipAllSockets();
        // Pays per combined trait: three traits pay three times SELL_PRICE_PER_VEHICLE_LEVEL. The
        // count is taken after UnequipAllSockets has run.
        playerProfile.cash += (uint)selectedData.GetCombinedTraits().Count * GameDataProvider.SELL_PRICE_PER_VEHICLE_LEVEL;
        playerProfile.vehicles.Remove(vehicleInstance);
        // Wraps the index after removal. If the last of five vehicles (index 4) is sold, 4 wraps
        // to 0 among the remaining four.
        dataIndex = (int)Mathf.Repeat(dataIndex, dataElements.Count);
        UpdateProfilePage(true);
    }

    protected override void UpdateBars()
    {
        // A float cast keeps the ratio fractional: 30 of 40 health fills 0.75 of the bar.
        healthBar.fillAmount = (float)selectedData.RemainingHealth / selectedData.MaxHealth;
        healthLabel.text = selectedData.RemainingHealth + " / " + selectedData.MaxHealth;
    }
}
