/*
 * Drives the shop screen, where drivers are hired and cars are bought from the shop lists in the
 * current player profile. Awake wires the hire and buy buttons and then selects the first entry of
 * each list. Every selection change or purchase ends in UpdateShopPage, which rebuilds the whole
 * page from the profile and the two selected indices. A rebuild renders the selected item's traits
 * and stats, recreates one toggle per shop entry, and hides a purchase button when its list is
 * empty. A purchase takes cash, moves the item from the shop list to the owned list, and resets
 * that selection to the first entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShopManagerPage: MonoBehaviour
{
    [SerializeField]
    protected GameDataProvider gameDataProvider;
    
    [SerializeField]
    protected MapManager mapManager;
    
    [Header("Driver")]
    [SerializeField]
    protected EquipmentRenderer driverRenderer;

    [SerializeField]
    protected ToggleGroup driverContainer;

    [SerializeField]
    protected EquipmentRenderer driverItemPrefab;

    [SerializeField]
    protected GameObject driverAbilityContainer;

    [SerializeField]
    protected TraitEntryView driverAbilityPrefab;

    [SerializeField]
    protected GameObject driverTraitGrid;

    [SerializeField]
    protected Button hireDriver;

    [Header("Driver Stats")]
    [SerializeField]
    protected Text driverMaxSpeed;

    [SerializeField]
    protected Text driverAcceleration;

    [SerializeField]
    protected Text driverCooldown;

    [SerializeField]
    protected Text driverMaxHealth;
    
    [SerializeField]
    protected Text driverLevel;

    [SerializeField]
    protected Text driverCost;

    [Header("Car")]
    [SerializeField]
    protected EquipmentRenderer carRenderer;

    [SerializeField]
    protected ToggleGroup carContainer;

    [SerializeField]
    protected EquipmentRenderer carItemPrefab;

    [SerializeField]
    protected GameObject carAbilityContainer;

    [SerializeField]
    protected TraitEntryView carAbilityPrefab;

    [SerializeField]
    protected Text carTraitText;

    [SerializeField]
    protected Button buyCar;

    [Header("Car Stats")]
    [SerializeField]
    protected Text carMaxSpeed;

    [SerializeField]
    protected Text carAcceleration;

    [SerializeField]
    protected Text carCooldown;

    [SerializeField]
    protected Text carMaxHealth;

    [SerializeField]
    protected Text carCost;

    [Header("Other")]
    protected GameManager gameManager;

    /// <summary>
    /// This property goes through mapManager on every read, so the page always uses the profile the
    /// map manager holds at that moment.
    /// </summary>
    protected PlayerProfileModel playerProfile
    {
        get { return mapManager.playerProfile; }
    }

    /// <summary>
    /// These are positions in shopCharacters and shopVehicles. The selected properties index with
    /// them directly, so each must stay below its list's Count whenever that list is non-empty.
    /// </summary>
    protected int _selectedDriverIndex = 0;
    protected int _selectedCarIndex = 0;
    protected void Awake()
    {
        // The game manager is found in the scene at wake-up rather than assigned in the inspector.
        gameManager = FindObjectOfType<GameManager>();

        hireDriver.onClick.AddListener(() =>
        {
            // A driver's price is its level, taken from cash before the hire; the second argument
            // is passed as zero. Without enough cash nothing happens.
            if (playerProfile.cash < selectedCharacter.level) return;
            playerProfile.AddCurrency(-selectedCharacter.level, 0);

            // The same instance moves from the shop list to the owned list, so it stops appearing
            // in the shop after the rebuild.
            playerProfile.characters.Add(selectedCharacter);

            // Remove from shop.
            playerProfile.shopCharacters.Remove(selectedCharacter);

            // Selection returns to the first entry because the old index can be past the end of
            // the shorter list. This call also rebuilds the page.
            SelectDriverAtIndex(0);
        });


        // The car's price is the sum of every trait level in its combined traits, which is the
        // same sum UpdateShopPage shows as its cost. Example: levels 2, 3 and 1 cost 6, so with 5
        // cash the click does nothing.
        buyCar.onClick.AddListener(() =>
        {
            TraitSet allTraits = selectedVehicle.GetCombinedTraits();
            int totalValue = 0;
            foreach (string traitUid in allTraits.GetKeys())
            {
                totalValue += allTraits.GetValue(traitUid);
            }
            if (playerProfile.cash < totalValue) return;
            
            playerProfile.AddCurrency(-totalValue, 0);

            playerProfile.vehicles.Add(selectedVehicle);

            // Remove from shop.
            playerProfile.shopVehicles.Remove(selectedVehicle);

            SelectCarAtIndex(0);
        });

        // Each call rebuilds the full page, so the page is drawn twice on start, with both indices
        // at 0.
        SelectDriverAtIndex(0);
        SelectCarAtIndex(0);
    }

    /// <summary>
    /// Returns null only when the shop list is empty. Otherwise it indexes directly, so an index at
    /// or past Count throws instead of returning null.
    /// </summary>
    protected CharacterInstance selectedCharacter
    {
        get { return playerProfile.shopCharacters.Count == 0 ? null : playerProfile.shopCharacters[_selectedDriverIndex]; }
    }

    private void SelectDriverAtIndex(int index)
    {
        _selectedDriverIndex = index;
        UpdateShopPage();
    }
    
    protected VehicleInstance selectedVehicle
    {
        get { return playerProfile.shopVehicles.Count == 0 ? null : playerProfile.shopVehicles[_selectedCarIndex]; }
    }

    private void SelectCarAtIndex(int index)
    {
        _selectedCarIndex = index;
        UpdateShopPage();
    }

    /// <summary>
    /// The index is captured per toggle, so clicking the third entry selects index 2 and then
    /// rebuilds the page, which destroys and recreates every toggle, including the one just
    /// clicked.
    /// </summary>
    private void SetDriverToggleHandler(Toggle toggleComponent, int index)
    {
        toggleComponent.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                _selectedDriverIndex = index;
                UpdateShopPage();
            }
        });
    }

    private void SetCarToggleHandler(Toggle toggleComponent, int index)
    {
        toggleComponent.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                _selectedCarIndex = index;
                UpdateShopPage();
            }
        });
    }

    public void UpdateShopPage()
    {
        // Non-ability traits are added as new children on each rebuild, so the old ones are
        // cleared first to avoid duplicates.
        driverTraitGrid.RemoveChildren();
        
        // With an empty list, the index goes back to 0 so that the first entry is selected once
        // the shop has drivers again.
        if (selectedCharacter == null)
        {
            _selectedDriverIndex = 0;
            
            if (selectedCharacter == null)
            {
                driverRenderer.RenderDummy();
                driverRenderer.SetLabel("Nobody here");
            }
        }
        
        if (selectedCharacter != null)
        {
            driverRenderer.Render(selectedCharacter);

            // Render trait text
            TraitSet traits = selectedCharacter.GetCombinedTraits();
            TraitSet nonAbilityTraitSet = gameDataProvider.FilterTraitsBy(traits, false);
            // Each non-ability trait gets its own new entry view, showing the trait's name and its
            // level as a die.
            foreach (string entryId in nonAbilityTraitSet.GetKeys())
            {
                TraitEntryView traitEntry = Instantiate(driverAbilityPrefab, driverTraitGrid.transform);
                traitEntry.Render(gameDataProvider.GetTraitFrom(entryId).name, nonAbilityTraitSet.GetValue(entryId));
            }

            // Get Traits that were from abilities
            TraitSet abilityTraitSet = gameDataProvider.FilterTraitsByAbilities(traits);
            
            // Do not show core traits as abilities.
            abilityTraitSet = gameDataProvider.FilterTraitsBy(abilityTraitSet, VehicleSlot.WHEELS) + gameDataProvider.FilterTraitsBy(abilityTraitSet, VehicleSlot.SHOTGUN) + gameDataProvider.FilterTraitsBy(abilityTraitSet, VehicleSlot.SUPPORT);
            
            UpdateTraitRow(abilityTraitSet, driverAbilityContainer);

            // Core levels are looked up by the CoreTrait description strings, and the
            // GameDataProvider helpers turn each level into the number shown.
            int maxSpeedLevel = traits.GetValue(CoreTrait.CORE_MAX_SPEED.GetDescription());
            int accelerationLevel = traits.GetValue(CoreTrait.CORE_ACCELERATION.GetDescription());
            int cooldownLevel = traits.GetValue(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription());

            int maxSpeed = GameDataProvider.GetMaxSpeedFromLevel(maxSpeedLevel);
            int accelerationRate = GameDataProvider.GetAccelerationRate(accelerationLevel);
            int cooldownReduction = GameDataProvider.GetCooldownReduction(cooldownLevel);

            driverMaxSpeed.text = maxSpeed + " mph";
            driverAcceleration.text = accelerationRate + " /s";
            driverCooldown.text = cooldownReduction + "%";
            driverMaxHealth.text = selectedCharacter.MaxHealth + " HP";

            driverLevel.text = selectedCharacter.level.ToString();
            // The cost shown equals the driver's level, which is the amount the hire button
            // deducts.
            driverCost.text = "(" + selectedCharacter.level + " CASH)";
        }
        else
        {
            // An empty trait set makes UpdateTraitRow clear every ability icon.
            UpdateTraitRow(new TraitSet(), driverAbilityContainer);
            driverMaxSpeed.text = "-";
            driverAcceleration.text = "-";
            driverCooldown.text = "-";
            driverMaxHealth.text = "-";
            driverLevel.text = "-";
            driverCost.text = "";
        }

        // The toggle list is rebuilt from scratch, with the toggle at the selected index switched
        // on.
        driverContainer.gameObject.RemoveChildren();
        for (int i = 0; i < playerProfile.shopCharacters.Count; i++)
        {
            CharacterInstance shopDriver = playerProfile.shopCharacters[i];
            
            EquipmentRenderer newEntry = Instantiate(driverItemPrefab, driverContainer.transform);
            newEntry.Render(shopDriver);
            Toggle toggleComponent = newEntry.GetComponent<Toggle>();
            toggleComponent.group = driverContainer;
            // isOn is set before the handler is attached, so marking the selected toggle does not
            // call back into UpdateShopPage during the rebuild.
            toggleComponent.isOn = i == _selectedDriverIndex;
            SetDriverToggleHandler(toggleComponent, i);
        }
        
        hireDriver.gameObject.SetActive(selectedCharacter != null);

        // Mirrors the driver path: with no shop vehicles, the index resets to 0 and a placeholder
        // car is drawn.
        if (selectedVehicle == null)
        {
            _selectedCarIndex = 0;
            
            if (selectedVehicle == null)
            {
                carRenderer.RenderDummyCar();
                carRenderer.SetLabel("Nothing here");
            }
        }
        
        if (selectedVehicle != null)
        {
            carRenderer.Render(selectedVehicle);

            TraitSet traits = selectedVehicle.GetCombinedTraits();
            TraitSet nonAbilityTraitSet = gameDataProvider.FilterTraitsBy(traits, false);
            // The result of the first filter is narrowed again, and only entries whose description
            // is "origin" are kept below.
            nonAbilityTraitSet = gameDataProvider.FilterTraitsBy(nonAbilityTraitSet, false, false, true, false);

            List<TraitEntry> entries = new List<TraitEntry>();
            foreach (string entryId in nonAbilityTraitSet.GetKeys())
            {
                TraitEntry traitEntry = gameDataProvider.GetTraitFrom(entryId);
                
                if (traitEntry.description == "origin")
                {
                    entries.Add(traitEntry);
                }
            }

            // The origin trait names are joined in ascending displaySort order. Example: "Old"
            // with sort 1 and "Fast" with sort 2 give "Old Fast".
            entries = entries.OrderBy(entry => entry.displaySort).ToList();

            carTraitText.text = string.Join(" ", entries.Select(x => x.name).ToArray());
            
            // Get Traits that were from abilities
            TraitSet abilityTraitSet = gameDataProvider.FilterTraitsByAbilities(traits);
            
            // Do not show core traits as abilities.
            abilityTraitSet = gameDataProvider.FilterTraitsBy(abilityTraitSet, VehicleSlot.WHEELS) + gameDataProvider.FilterTraitsBy(abilityTraitSet, VehicleSlot.SHOTGUN) + gameDataProvider.FilterTraitsBy(abilityTraitSet, VehicleSlot.SUPPORT);
            
            UpdateTraitRow(abilityTraitSet, carAbilityContainer);

            int maxSpeedLevel = traits.GetValue(CoreTrait.CORE_MAX_SPEED.GetDescription());
            int accelerationLevel = traits.GetValue(CoreTrait.CORE_ACCELERATION.GetDescription());
            int cooldownLevel = traits.GetValue(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription());

            int maxSpeed = GameDataProvider.GetMaxSpeedFromLevel(maxSpeedLevel);
            int accelerationRate = GameDataProvider.GetAccelerationRate(accelerationLevel);
            int cooldownReduction = GameDataProvider.GetCooldownReduction(cooldownLevel);

            carMaxSpeed.text = maxSpeed + " mph";
            carAcceleration.text = accelerationRate + " /s";
            carCooldown.text = cooldownReduction + "%";
            carMaxHealth.text = selectedVehicle.MaxHealth + " HP";

            // This is the same sum the buy button charges, so the price shown matches the amount
            // taken.
            int totalValue = 0;
            foreach (string traitUid in traits.GetKeys())
            {
                totalValue += traits.GetValue(traitUid);
            }

            carCost.text = "(" + totalValue + " CASH)";
        }
        else
        {
            UpdateTraitRow(new TraitSet(), carAbilityContainer);
            carTraitText.text = "";
            carMaxSpeed.text = "-";
            carAcceleration.text = "-";
            carCooldown.text = "-";
            carMaxHealth.text = "-";
            carCost.text = "";
        }

        carContainer.gameObject.RemoveChildren();
        for (int i = 0; i < playerProfile.shopVehicles.Count; i++)
        {
            VehicleInstance shopVehicle = playerProfile.shopVehicles[i];

            EquipmentRenderer newEntry = Instantiate(carItemPrefab, carContainer.transform);
            newEntry.Render(shopVehicle);
            Toggle toggleComponent = newEntry.GetComponent<Toggle>();
            toggleComponent.group = carContainer;
            toggleComponent.isOn = i == _selectedCarIndex;
            SetCarToggleHandler(toggleComponent, i);
        }
        
        // The buy button is hidden when no vehicle is selected, and its handler reads
        // selectedVehicle without a null check.
        buyCar.gameObject.SetActive(selectedVehicle != null);
    }
    
    protected void UpdateTraitRow(TraitSet abilities, GameObject root)
    {
        // The icons are existing children and are filled in order: the i-th icon shows the i-th
        // key and its level, and any extra icons are rendered empty. Example: with three icons and
        // two abilities, the third icon is cleared; abilities beyond the icon count are not shown.
        PageAbilityIcon[] abilityIconArray = root.GetComponentsInChildren<PageAbilityIcon>();
        for (int i = 0, len = abilityIconArray.Length; i < len; i++)
        {
            var abilityIcon = abilityIconArray[i];
            if (i < abilities.Count)
            {
                abilityIcon.Render(abilities.GetKeys()[i], abilities.GetValues()[i], 0, "");
            }
            else
            {
                abilityIcon.Render(null, 0, 0, "");
            }
        }
    }
}
