/*
 * Drives a pre-race setup screen where the player steps through races, vehicles and characters,
 * fills three vehicle seats, compares stats and starts a race. Awake wires each button and toggle;
 * the navigation handlers change the selection state held in the private fields and then call the
 * parameterless UpdateRaceManager, which rebuilds all text, carousels and icons from that state.
 * ChangeSelectedDriver edits the seat chosen by selectedVehicleSlot and redraws the character
 * carousel before that same refresh. UpdateRaceManager(RaceInstance) resets the whole selection,
 * and Awake calls it so a race, vehicle and characters are selected before any refresh reads them.
 * The start button copies the selection into the player profile and hands off to a loading screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaceManagerPage : MonoBehaviour {
    /// <summary>
    /// Supplies the trait filters used when building the ability icons.
    /// </summary>
    [SerializeField] protected GameDataProvider gameDataProvider;
    /// <summary>
    /// Source of the player profile; every race, vehicle and character list on this page is read
    /// through it.
    /// </summary>
    [SerializeField] protected MapManager mapManager;

    [Header("Track controllers")]
    [SerializeField] protected Text trackTitleTextField;
    [SerializeField] protected Text trackDescriptionTextField;
    [SerializeField] protected Text trackRewardCashValue;
    [SerializeField] protected EquipmentRenderer rewardItemPrefab;
    [SerializeField] protected GameObject rewardItemContainer;
    [SerializeField] protected Button prevRaceButton;
    [SerializeField] protected Button nextRaceButton;

    [Header("Character controllers")]
    [SerializeField] protected EquipmentRenderer characterRendererPrefab;
    [SerializeField] protected EquipmentRenderer characterSelected;
    [SerializeField] protected GameObject characterContainer;
    [SerializeField] protected Image characterHealthColor;
    [SerializeField] protected Text characterHealthValue;
    [SerializeField] protected Image characterExperienceColor;
    [SerializeField] protected Text characterExperienceValue;
    [SerializeField] protected Button prevCharacterButton;
    [SerializeField] protected Button nextCharacterButton;

    [Header("Vehicle controllers")]
    [SerializeField] protected EquipmentRenderer vehicleRendererPrefab;
    [SerializeField] protected EquipmentRenderer vehicleSelected;
    [SerializeField] protected GameObject vehicleContainer;
    [SerializeField] protected Image vehicleHealthColor;
    [SerializeField] protected Text vehicleHealthValue;
    [SerializeField] protected Button prevCarButton;
    [SerializeField] protected Button nextCarButton;

    [Header("Arrows and icons")]
    [SerializeField] protected Image maxSpeedIcon;
    [SerializeField] protected Image accelerationIcon;
    [SerializeField] protected Image cooldownIcon;
    [SerializeField] protected Image maxSpeedIconUnavailable;
    [SerializeField] protected Image accelerationIconUnavailable;
    [SerializeField] protected Image cooldownIconUnavailable;
    [SerializeField] protected Image maxSpeedArrowCharacter;
    [SerializeField] protected Image maxSpeedArrowVehicle;
    [SerializeField] protected Image accelerationArrowCharacter;
    [SerializeField] protected Image accelerationArrowVehicle;
    [SerializeField] protected Image cooldownArrowCharacter;
    [SerializeField] protected Image cooldownArrowVehicle;

    [Header("Combined stats")]
    [SerializeField] protected Text maxSpeedTextCharacter;
    [SerializeField] protected Text maxSpeedTextVehicle;
    [SerializeField] protected Text accelerationTextCharacter;
    [SerializeField] protected Text accelerationTextVehicle;
    [SerializeField] protected Text cooldownTextCharacter;
    [SerializeField] protected Text cooldownTextVehicle;
    [SerializeField] protected Text maxSpeedTextCombined;
    [SerializeField] protected Text accelerationTextCombined;
    [SerializeField] protected Text cooldownTextCombined;

    [Header("Vehicle Seat Slots")]
    [SerializeField] protected Toggle driverSlot0;
    [SerializeField] protected Toggle driverSlot1;
    [SerializeField] protected Toggle driverSlot2;

    [Header("Abilities")]
    [SerializeField] protected PageAbilityIcon abilityIconPrefab;
    [SerializeField] protected GameObject abilityContainer;

    [Header("Start Race Button")]
    [SerializeField] protected Button startRaceButton;

    /// <summary>
    /// Race shown in the track panel; UpdateRaceManager() reads its title, description and rewards
    /// without a null check, so it must be set first.
    /// </summary>
    private RaceInstance selectedRaceInstance = null;
    /// <summary>
    /// Position in playerProfile.vehicles; the car buttons keep it in the range 0 to Count-1 by
    /// wrapping with Mathf.Repeat.
    /// </summary>
    private int _vehicleIndex = 0;
    /// <summary>
    /// Occupants of the WHEELS, SHOTGUN and SUPPORT seats, in that order; the start button copies
    /// them into the profile in the same order.
    /// </summary>
    private CharacterInstance driverInstance0 = null;
    private CharacterInstance driverInstance1 = null;
    private CharacterInstance driverInstance2 = null;
    /// <summary>
    /// Decides which seat the character arrows edit, which character the detail panel shows, and
    /// which stat icon is lit.
    /// </summary>
    private VehicleSlot selectedVehicleSlot = VehicleSlot.WHEELS;

    private PlayerProfileModel playerProfile {
        get {
            return mapManager.playerProfile;
        }
    }

    private VehicleInstance selectedVehicle {
        get {
            return playerProfile.vehicles[_vehicleIndex];
        }
    }

    /// <summary>
    /// Maps the selected seat to its occupant; any value outside the three seats yields null.
    /// </summary>
    private CharacterInstance selectedCharacter {
        get {
            switch (selectedVehicleSlot) {
                case VehicleSlot.WHEELS:  return driverInstance0;
                case VehicleSlot.SHOTGUN: return driverInstance1;
                case VehicleSlot.SUPPORT: return driverInstance2;
                default:                  return null;
            }
        }
    }

    private void Awake () {
        // Wraps through the race list, e.g. with 4 races the previous button on index 0 gives
        // Mathf.Repeat(-1, 4) = 3; if the current race is not in the list IndexOf gives -1, so
        // next lands on index 0.
        prevRaceButton.onClick.AddListener(() => {
            int index = playerProfile.races.IndexOf(selectedRaceInstance);
            selectedRaceInstance = playerProfile.races[(int)Mathf.Repeat(index - 1, playerProfile.races.Count)];

            UpdateRaceManager();
        });

        nextRaceButton.onClick.AddListener(() => {
            int index = playerProfile.races.IndexOf(selectedRaceInstance);
            selectedRaceInstance = playerProfile.races[(int)Mathf.Repeat(index + 1, playerProfile.races.Count)];

            UpdateRaceManager();
        });

        // Each toggle switches the edited seat and calls ChangeSelectedDriver with offset 0, which
        // keeps the seat's occupant (or picks a free one) and redraws the carousel for that seat.
        driverSlot0.onValueChanged.AddListener(isOn => {
            selectedVehicleSlot = VehicleSlot.WHEELS;
            ChangeSelectedDriver(0);
        });

        driverSlot1.onValueChanged.AddListener(isOn => {
            selectedVehicleSlot = VehicleSlot.SHOTGUN;
            ChangeSelectedDriver(0);
        });

        driverSlot2.onValueChanged.AddListener(isOn => {
            selectedVehicleSlot = VehicleSlot.SUPPORT;
            ChangeSelectedDriver(0);
        });

        // Same wrap as the race buttons, e.g. 3 vehicles and index 2 plus one gives 0.
        prevCarButton.onClick.AddListener(() => {
            _vehicleIndex = (int)Mathf.Repeat(_vehicleIndex - 1, playerProfile.vehicles.Count);
            UpdateRaceManager();
        });

        nextCarButton.onClick.AddListener(() => {
            _vehicleIndex = (int)Mathf.Repeat(_vehicleIndex + 1, playerProfile.vehicles.Count);
            UpdateRaceManager();
        });

        prevCharacterButton.onClick.AddListener(() => {
            ChangeSelectedDriver(-1);
        });

        nextCharacterButton.onClick.AddListener(() => {
            ChangeSelectedDriver(1);
        });

        // Records race, seat occupants and vehicle on the profile, then spends
        // GameDataProvider.ACTIONS_PER_RACE calendar actions before the scene change is requested.
        startRaceButton.onClick.AddListener(() => {
            playerProfile.selectedRaceModel = selectedRaceInstance;
            playerProfile.characterAndVehicleInstance = new CharacterAndVehicleInstance();
            playerProfile.characterAndVehicleInstance.driverInstance = driverInstance0;
            playerProfile.characterAndVehicleInstance.shotgunInstance = driverInstance1;
            playerProfile.characterAndVehicleInstance.supportInstance = driverInstance2;
            playerProfile.characterAndVehicleInstance.vehicleInstance = selectedVehicle;
            playerProfile.calendarModel.ConsumeActions(GameDataProvider.ACTIONS_PER_RACE);

            // If no LoadingScreenManager exists in the scene, the profile is still updated and the
            // actions spent, but no scene is loaded.
            LoadingScreenManager loadingScreenManager = FindObjectOfType<LoadingScreenManager>();

            if (loadingScreenManager) {
                loadingScreenManager.LoadScene(GameScenes.RACE);
            }
        });

        // Initial selection: the first race, and through UpdateRaceManager(RaceInstance) the first
        // vehicle and characters 0, 1 and 2, so the profile needs at least one race, one vehicle
        // and three characters here.
        UpdateRaceManager(playerProfile.races[0]);
    }

    /// <summary>
    /// Moves the current seat's occupant by offset through the characters not seated elsewhere,
    /// then redraws the character carousel around it and refreshes the page; offset 0 keeps the
    /// occupant.
    /// </summary>
    private void ChangeSelectedDriver (int offset) {
        List<CharacterInstance> charactersList = playerProfile.characters.GetValues();

        // The other two seats' occupants are removed from the candidate list, so one character
        // cannot fill two seats; e.g. characters A, B, C, D with B and C seated elsewhere and A in
        // WHEELS leaves A, D, and offset 1 moves WHEELS from A to D.
        switch (selectedVehicleSlot) {
            case VehicleSlot.WHEELS:
                if (driverInstance1 != null) {
                    charactersList.Remove(driverInstance1);
                }

                if (driverInstance2 != null) {
                    charactersList.Remove(driverInstance2);
                }

                // If the seat's occupant is not in the list, IndexOf gives -1, so offset 0 gives
                // Mathf.Repeat(-1, Count) = Count-1, the last free character.
                driverInstance0 = charactersList[(int)Mathf.Repeat(charactersList.IndexOf(driverInstance0) + offset, charactersList.Count)];
                break;
            case VehicleSlot.SHOTGUN:
                if (driverInstance0 != null) {
                    charactersList.Remove(driverInstance0);
                }

                if (driverInstance2 != null) {
                    charactersList.Remove(driverInstance2);
                }

                driverInstance1 = charactersList[(int)Mathf.Repeat(charactersList.IndexOf(driverInstance1) + offset, charactersList.Count)];
                break;
            case VehicleSlot.SUPPORT:
                if (driverInstance0 != null) {
                    charactersList.Remove(driverInstance0);
                }

                if (driverInstance1 != null) {
                    charactersList.Remove(driverInstance1);
                }

                driverInstance2 = charactersList[(int)Mathf.Repeat(charactersList.IndexOf(driverInstance2) + offset, charactersList.Count)];
                break;
        }

        // Clears the previous three carousel entries before new ones are instantiated.
        characterContainer.RemoveChildren();

        // Shows the selected character with one neighbour on each side, wrapping at the ends; with
        // one free character all three entries are the same one.
        for (int i = -1; i <= 1; i++) {
            int newIndex = (int)Mathf.Repeat(i + charactersList.IndexOf(selectedCharacter), charactersList.Count);
            CharacterInstance characterInstance = charactersList[newIndex];
            EquipmentRenderer equipmentRenderer = Instantiate(characterRendererPrefab, characterContainer.transform);
            equipmentRenderer.Render(characterInstance);
            // Centre entry at full opacity, neighbours at 1 - 0.5 = 0.5.
            equipmentRenderer.SetAlpha(1f - Mathf.Abs(i) * 0.5f);
        }

        UpdateRaceManager();
    }

    /// <summary>
    /// Resets to the first vehicle and characters 0, 1 and 2, then selects the WHEELS seat and
    /// redraws through ChangeSelectedDriver, which ends in the parameterless refresh.
    /// </summary>
    public void UpdateRaceManager (RaceInstance raceInstance) {
        this.selectedRaceInstance = raceInstance;
        this._vehicleIndex = 0;
        driverInstance0 = playerProfile.characters[0];
        driverInstance1 = playerProfile.characters[1];
        driverInstance2 = playerProfile.characters[2];

        // Unity fires the toggle's onValueChanged only when isOn actually changes, so the explicit
        // call below is what guarantees a redraw when the toggle was already on.
        driverSlot0.isOn = true;
        ChangeSelectedDriver(0);
    }

    /// <summary>
    /// Rebuilds every display from the current selection; the selected race, vehicle and character
    /// must all be set.
    /// </summary>
    public void UpdateRaceManager () {
        trackTitleTextField.text = selectedRaceInstance.title;
        trackDescriptionTextField.text = selectedRaceInstance.description;
        trackRewardCashValue.text = selectedRaceInstance.rewards.cash.ToString();

        rewardItemContainer.RemoveChildren();

        foreach (ItemInstance itemInstance in selectedRaceInstance.rewards.items) {
            EquipmentRenderer equipmentRenderer = Instantiate(rewardItemPrefab, rewardItemContainer.transform);
            equipmentRenderer.RenderItem(itemInstance);
        }

        // Vehicle traits feed the three stat comparisons below.
        TraitSet vehicleTraitSet = selectedVehicle.GetCombinedTraits();

        vehicleContainer.RemoveChildren();

        // Vehicle carousel around _vehicleIndex, e.g. 3 vehicles at index 0 shows vehicles 2, 0,
        // 1, with the side entries at half opacity.
        for (int i = -1; i <= 1; i++) {
            int newIndex = (int)Mathf.Repeat(i + _vehicleIndex, playerProfile.vehicles.Count);
            VehicleInstance vehicleInstance = playerProfile.vehicles.GetValues()[newIndex];
            EquipmentRenderer equipmentRenderer = Instantiate(vehicleRendererPrefab, vehicleContainer.transform);
            equipmentRenderer.Render(vehicleInstance);
            equipmentRenderer.SetAlpha(1f - Mathf.Abs(i) * 0.5f);
        }

        vehicleSelected.Render(selectedVehicle);
        // Cast to float so the fill is fractional, e.g. 30 of 40 health gives 0.75 instead of
        // integer 0.
        vehicleHealthColor.fillAmount = (float)selectedVehicle.RemainingHealth / selectedVehicle.MaxHealth;
        vehicleHealthValue.text = selectedVehicle.RemainingHealth + " / " + selectedVehicle.MaxHealth;

        driverSlot0.GetComponent<EquipmentRenderer>().Render(driverInstance0);
        driverSlot1.GetComponent<EquipmentRenderer>().Render(driverInstance1);
        driverSlot2.GetComponent<EquipmentRenderer>().Render(driverInstance2);

        characterSelected.Render(selectedCharacter);
        characterHealthColor.fillAmount = (float)selectedCharacter.RemainingHealth / selectedCharacter.MaxHealth;
        characterHealthValue.text = selectedCharacter.RemainingHealth + " / " + selectedCharacter.MaxHealth;
        characterExperienceColor.fillAmount = (float)selectedCharacter.Experience / selectedCharacter.MaxExperience;
        characterExperienceValue.text = selectedCharacter.Experience + " / " + selectedCharacter.MaxExperience;

        // An empty seat contributes an empty TraitSet, so its stats and abilities are read from
        // that empty set.
        TraitSet driver0TraitSet = driverInstance0 != null ? driverInstance0.GetCombinedTraits() : new TraitSet();
        TraitSet driver1TraitSet = driverInstance1 != null ? driverInstance1.GetCombinedTraits() : new TraitSet();
        TraitSet driver2TraitSet = driverInstance2 != null ? driverInstance2.GetCombinedTraits() : new TraitSet();

        // Black text; the faded variant marks the losing side of each comparison.
        Color normalColor = new Color(0, 0, 0, 1f);
        Color fadedColor = new Color(0, 0, 0, 0.5f);

        // Max speed compares only the WHEELS occupant against the vehicle; the higher value is
        // shown as the combined result.
        int driver0MaxSpeed = GameDataProvider.GetMaxSpeedFromLevel(driver0TraitSet.GetValue(CoreTrait.CORE_MAX_SPEED.GetDescription()));
        int vehicleMaxSpeed = GameDataProvider.GetMaxSpeedFromLevel(vehicleTraitSet.GetValue(CoreTrait.CORE_MAX_SPEED.GetDescription()));
        // Strictly greater, so a tie goes to the character, e.g. 80 vs 80 shows the character
        // arrow and "80 mph" with the vehicle text faded.
        bool hasBetterMaxSpeedVehicle = vehicleMaxSpeed > driver0MaxSpeed;

        maxSpeedArrowCharacter.enabled = !hasBetterMaxSpeedVehicle;
        maxSpeedArrowVehicle.enabled = hasBetterMaxSpeedVehicle;
        maxSpeedTextCombined.text = (!hasBetterMaxSpeedVehicle ? driver0MaxSpeed : vehicleMaxSpeed) + " mph";
        maxSpeedTextCharacter.text = "" + driver0MaxSpeed;
        maxSpeedTextCharacter.color = hasBetterMaxSpeedVehicle ? fadedColor : normalColor;

        maxSpeedTextVehicle.text = "" + vehicleMaxSpeed;
        maxSpeedTextVehicle.color = !hasBetterMaxSpeedVehicle ? fadedColor : normalColor;

        // Acceleration compares only the SHOTGUN occupant against the vehicle, with the same tie
        // rule.
        int driver1AccelerationRate = GameDataProvider.GetAccelerationRate(driver1TraitSet.GetValue(CoreTrait.CORE_ACCELERATION.GetDescription()));
        int vehicleAccelerationRate = GameDataProvider.GetAccelerationRate(vehicleTraitSet.GetValue(CoreTrait.CORE_ACCELERATION.GetDescription()));
        bool hasBetterAccelerationVehicle = vehicleAccelerationRate > driver1AccelerationRate;

        accelerationArrowCharacter.enabled = !hasBetterAccelerationVehicle;
        accelerationArrowVehicle.enabled = hasBetterAccelerationVehicle;
        accelerationTextCombined.text = (!hasBetterAccelerationVehicle ? driver1AccelerationRate : vehicleAccelerationRate) + " /s";
        accelerationTextCharacter.text = "" + driver1AccelerationRate;
        accelerationTextCharacter.color = hasBetterAccelerationVehicle ? fadedColor : normalColor;

        accelerationTextVehicle.text = "" + vehicleAccelerationRate;
        accelerationTextVehicle.color = !hasBetterAccelerationVehicle ? fadedColor : normalColor;

        // Cooldown compares only the SUPPORT occupant against the vehicle, again the larger value
        // winning.
        int driver2CooldownReduction = GameDataProvider.GetCooldownReduction(driver2TraitSet.GetValue(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription()));
        int vehicleCooldownReduction = GameDataProvider.GetCooldownReduction(vehicleTraitSet.GetValue(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription()));
        bool hasBetterCooldownReductionVehicle = vehicleCooldownReduction > driver2CooldownReduction;

        cooldownArrowCharacter.enabled = !hasBetterCooldownReductionVehicle;
        cooldownArrowVehicle.enabled = hasBetterCooldownReductionVehicle;
        // Shown as a reduction, e.g. a winning value of 15 reads "-15%".
        cooldownTextCombined.text = "-" + (!hasBetterCooldownReductionVehicle ? driver2CooldownReduction : vehicleCooldownReduction) + "%";
        cooldownTextCharacter.text = "" + driver2CooldownReduction;
        cooldownTextCharacter.color = hasBetterCooldownReductionVehicle ? fadedColor : normalColor;

        cooldownTextVehicle.text = "" + vehicleCooldownReduction;
        cooldownTextVehicle.color = !hasBetterCooldownReductionVehicle ? fadedColor : normalColor;

        // From now on I'll only show the abilities traits that have been boosted out of the vehicle

        TraitSet driverTraitSet = driver0TraitSet.Clone();
        TraitSet shotgunTraitSet = driver1TraitSet.Clone();
        TraitSet supportTraitSet = driver2TraitSet.Clone();

        // Each seat's traits are filtered twice: first by isCore, then by the seat. A
        // trait only counts for the seat it belongs to.
        driverTraitSet = gameDataProvider.FilterTraitsBy(driverTraitSet, true);
        // A trait that passes both filters for its seat is kept; every other trait of that
        // character is dropped.
        driverTraitSet = gameDataProvider.FilterTraitsBy(driverTraitSet, VehicleSlot.WHEELS);

        shotgunTraitSet = gameDataProvider.FilterTraitsBy(shotgunTraitSet, true);
        shotgunTraitSet = gameDataProvider.FilterTraitsBy(shotgunTraitSet, VehicleSlot.SHOTGUN);

        supportTraitSet = gameDataProvider.FilterTraitsBy(supportTraitSet, true);
        supportTraitSet = gameDataProvider.FilterTraitsBy(supportTraitSet, VehicleSlot.SUPPORT);

        // The three filtered seat sets are combined into one set whose keys drive the ability
        // icons.
        TraitSet allCharacterTraitSet = driverTraitSet + shotgunTraitSet + supportTraitSet;

        // Only the vehicle's core traits are compared, the same isCore filter as the first step
        // for each seat.
        TraitSet vehicleCoreTraitSet = selectedVehicle.GetCombinedTraits();
        vehicleCoreTraitSet = gameDataProvider.FilterTraitsBy(vehicleCoreTraitSet, true);

        List<string> keys = allCharacterTraitSet.GetKeys();
        // Counts icons actually created, not keys scanned, so the labels run 0, 1, 2 without gaps.
        int index = 0;

        abilityContainer.RemoveChildren();

        for (int i = 0; i < keys.Count; i++) {
            string key = keys[i];
            int boostedValue = allCharacterTraitSet.GetValue(key);
            int vehicleValue = vehicleCoreTraitSet.GetValue(key);

            // A character trait gets an icon only when the vehicle also has a positive value for
            // that key; e.g. a key worth 3 on the characters but 0 on the vehicle is skipped.
            if (vehicleValue > 0) {
                string keyValue = index.ToString();
                PageAbilityIcon pageAbilityIcon = Instantiate(abilityIconPrefab, abilityContainer.transform);
                pageAbilityIcon.Render(key, boostedValue, vehicleValue, keyValue);

                index++;
            }
        }

        // Each seat is tied to one stat (WHEELS to max speed, SHOTGUN to acceleration, SUPPORT to
        // cooldown); only the selected seat's icon is shown normally and the other two show their
        // unavailable variants.
        maxSpeedIcon.enabled = selectedVehicleSlot == VehicleSlot.WHEELS;
        accelerationIcon.enabled = selectedVehicleSlot == VehicleSlot.SHOTGUN;
        cooldownIcon.enabled = selectedVehicleSlot == VehicleSlot.SUPPORT;
        maxSpeedIconUnavailable.enabled = selectedVehicleSlot != VehicleSlot.WHEELS;
        accelerationIconUnavailable.enabled = selectedVehicleSlot != VehicleSlot.SHOTGUN;
        cooldownIconUnavailable.enabled = selectedVehicleSlot != VehicleSlot.SUPPORT;
    }
}
