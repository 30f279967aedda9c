/*
 * Base for profile pages that show one character or vehicle at a time, picked by dataIndex from
 * the list a subclass supplies through dataElements. UpdateProfilePage(int) stores the index,
 * clears the item list and slot toggles, and calls UpdateProfilePage(bool). That method redraws
 * the main view, the thumbnail strip, three trait rows and the bars. Slot toggles route to
 * OnClickOnItemEquipmentSlot, which lists matching inventory items and equips the one picked.
 * Repair, unequip and equip change the player profile and then redraw with false, so the open
 * slot's item list stays shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractProfilePageManager : MonoBehaviour
{
    [SerializeField] protected GameDataProvider gameDataProvider;

    [SerializeField] protected EquipmentRenderer viewRenderer;
    [SerializeField] protected InputField viewRendererName;
    [SerializeField] protected ItemFilterController itemFilterController;
    [SerializeField] protected MapManager mapManager;
    [SerializeField] protected GameObject sellButton;

    /// <summary>
    /// Read through mapManager on each access, so the page always works on the map manager's
    /// current profile.
    /// </summary>
    protected PlayerProfileModel playerProfile { get { return mapManager.playerProfile; } }

    [Header("Equipment Slots")]
    [SerializeField] protected List<ProfileEquipmentSlot> equipmentSlotList;

    [Header("Element Navigator")]
    [SerializeField] protected Button prevElement;
    [SerializeField] protected Button nextElement;
    [SerializeField] protected GameObject elementsContainer;
    [SerializeField] protected EquipmentRenderer elementsContainerPrefab;

    /// <summary>
    /// The base returns null, so a subclass must override it; otherwise selectedData and every page
    /// update throw.
    /// </summary>
    protected virtual List<CharacterOrVehicleInstance> dataElements { get { return null; } }
    /// <summary>
    /// Indexes the list directly, so the list must be non-empty and dataIndex must be in [0,
    /// Count). It is null only if the list holds a null entry.
    /// </summary>
    protected virtual CharacterOrVehicleInstance selectedData { get { return dataElements[dataIndex]; } }

    [Header("Traits - Race Abilities")]
    [SerializeField] protected GameObject driverSeat0AbilityContainer;
    [SerializeField] protected GameObject driverSeat1AbilityContainer;
    [SerializeField] protected GameObject driverSeat2AbilityContainer;

    [Header("Bars")]
    [SerializeField] protected Text levelLabel;

    [SerializeField] protected Text healthLabel;
    [SerializeField] protected Image healthBar;
    [SerializeField] protected Text loyaltyLabel;
    [SerializeField] protected Image loyaltyBar;
    [SerializeField] protected Text experienceLabel;
    [SerializeField] protected Image experienceBar;

    /// <summary>
    /// Kept between redraws so UpdateProfilePage(false) can reopen the item list for the same slot.
    /// </summary>
    protected EquipmentSlot selectedEquipmentSlot;
    protected int dataIndex = 0;

    /// <summary>
    /// An empty name field falls back to the birth name and is written back into the field, so the
    /// field and the stored changed name never stay blank.
    /// </summary>
    public void UpdateNameFromEdit()
    {
        if (selectedData != null)
        {
            string name = viewRendererName.text;
            if (string.IsNullOrEmpty(name))
            {
                name = selectedData.getBirthName();
            }

            CharacterOrVehicleInstance data = selectedData;
            viewRendererName.text = name;
            data.setChangedName(name);
        }
    }

    protected void Awake()
    {
        foreach (ProfileEquipmentSlot profileSlot in equipmentSlotList)
        {
            if (profileSlot != null)
            {
                EquipmentSlot slot = profileSlot.equipmentSlot;
                // Each listener captures its own slot value. It fires on every value change, both
                // on and off, and each call reopens the list for that slot.
                profileSlot.GetComponent<Toggle>().onValueChanged.AddListener(isOn => OnClickOnItemEquipmentSlot(slot));
            }
        }
        prevElement.onClick.AddListener(() =>
        {
            ScrollDriverOrCarBy(-1);
        });
        nextElement.onClick.AddListener(() =>
        {
            ScrollDriverOrCarBy(1);
        });
    }

    protected void UpdateElementSelectors()
    {
        // Rebuilds a strip of five thumbnails centred on dataIndex, wrapping at both ends. With
        // fewer than five elements, the same element appears more than once.
        elementsContainer.RemoveChildren();
        int thumbnailCount = 5;
        // Integer division gives -5 / 2 = -2, so i runs from -2 to 2 and i = 0 is the selected
        // element.
        int startFrom = -thumbnailCount / 2;
        int elementCount = dataElements.Count;
        for (int i = startFrom; i < thumbnailCount + startFrom; i++)
        {
            // Mathf.Repeat wraps negative offsets. With dataIndex 0 and 3 elements, i = -2 gives
            // index 1 and i = -1 gives index 2.
            int elementIndex = (int)Mathf.Repeat(dataIndex + i, elementCount);
            CharacterOrVehicleInstance data = dataElements[elementIndex];
            // Scale and alpha shrink with distance from the centre. |i| = 0, 1, 2 give scale 1,
            // 0.75, 0.5 and alpha 1, 0.625, 0.25.
            float scale = 0.5f + (1 - Mathf.Abs((float)i) / -startFrom) * 0.5f;
            float alpha = 0.25f + (1 - Mathf.Abs((float)i) / -startFrom) * 0.75f;
            EquipmentRenderer thumbnail = Instantiate(elementsContainerPrefab, elementsContainer.transform);
            thumbnail.Render(data);
            thumbnail.SetAlpha(alpha);
            // Multiplies the prefab's own scale, so the prefab's size sets the size of the centre
            // thumbnail.
            thumbnail.transform.localScale = thumbnail.transform.localScale * scale;
        }
    }

    /// <summary>
    /// Shows the given driver or car; a null argument or one not in the list falls back to index 0.
    /// </summary>
    public void UpdateProfilePage(CharacterOrVehicleInstance driverOrCar)
    {
        int index = -1;
        if (driverOrCar != null)
        {
            index = dataElements.IndexOf(driverOrCar);
        }
        if (index == -1)
        {
            index = 0;
        }
        UpdateProfilePage(index);
    }

    /// <summary>
    /// The parameter shadows the field and is copied into it before anything is drawn. This
    /// overload always resets the filter and every toggle in this object's ToggleGroup.
    /// </summary>
    public void UpdateProfilePage(int dataIndex)
    {
        this.dataIndex = dataIndex;
        itemFilterController.Clear();
        GetComponent<ToggleGroup>().SetAllTogglesOff();
        UpdateProfilePage(true);
    }

    /// <summary>
    /// With clearEverything true, the item list is cleared and the slot resets to HEAD. With false,
    /// the list for the remembered slot is rebuilt.
    /// </summary>
    public virtual void UpdateProfilePage(bool clearEverything)
    {
        viewRenderer.Render(selectedData);
        viewRendererName.text = selectedData.getName();
        UpdateElementSelectors();
        // The sell button shows only while the list holds more than three elements, so selling
        // from this page cannot bring the count below three.
        sellButton.gameObject.SetActive(dataElements.Count > 3);

        TraitSet allTraits = selectedData.GetCombinedTraits();

        // Each seat row shows only the traits that gameDataProvider filters for that vehicle slot.
        UpdateTraitRow(allTraits, driverSeat0AbilityContainer, VehicleSlot.WHEELS);
        UpdateTraitRow(allTraits, driverSeat1AbilityContainer, VehicleSlot.SHOTGUN);
        UpdateTraitRow(allTraits, driverSeat2AbilityContainer, VehicleSlot.SUPPORT);

        if (clearEverything)
        {
            itemFilterController.Clear();
            selectedEquipmentSlot = EquipmentSlot.HEAD;
        }
        else
        {
            OnClickOnItemEquipmentSlot(selectedEquipmentSlot);
        }

        UpdateBars();
    }

    protected void ScrollDriverOrCarBy(int offset)
    {
        // Wraps in both directions: with 4 elements, offset -1 from index 0 gives 3 and offset 1
        // from index 3 gives 0.
        dataIndex = (int)Mathf.Repeat(dataIndex + offset, dataElements.Count);
        UpdateProfilePage(dataIndex);
    }

    /// <summary>
    /// Fills the row's icons in child order with the filtered traits. Icons left over are cleared
    /// with Render(null, 0, 0), and traits beyond the icon count are not shown.
    /// </summary>
    protected void UpdateTraitRow(TraitSet allTraits, GameObject root, VehicleSlot slot)
    {
        TraitSet filteredTraits = gameDataProvider.FilterTraitsBy(allTraits, slot);
        PageAbilityIcon[] icons = root.GetComponentsInChildren<PageAbilityIcon>();
        for (int i = 0; i < icons.Length; i++)
        {
            PageAbilityIcon icon = icons[i];
            if (i < filteredTraits.Count)
            {
                icon.Render(filteredTraits.GetKeys()[i], filteredTraits.GetValues()[i], filteredTraits.GetValues()[i]);
            }
            else
            {
                icon.Render(null, 0, 0);
            }
        }
    }

    /// <summary>
    /// Each check returns early without changing anything: no selection, no damage, too little
    /// cash, or no kit. A kit is spent only after the cash check passes, and cash is taken only
    /// after FixOrHeal.
    /// </summary>
    public void RepairOrHeal()
    {
        if (selectedData == null)
        {
            return;
        }
        if (selectedData.GetDamage() <= 0)
        {
            return;
        }
        // Characters pay HEAL_COST and use medkits; everything else pays REPAIR_COST and uses
        // repair kits.
        uint cost = selectedData is CharacterInstance ? GameDataProvider.HEAL_COST : GameDataProvider.REPAIR_COST;
        if (playerProfile.cash < cost)
        {
            return;
        }
        if (selectedData is CharacterInstance)
        {
            if (playerProfile.ownedMedkits > 0)
            {
                --playerProfile.ownedMedkits;
            }
            else
            {
                return; // not enough resources		
            }
        }
        else
        {
            if (playerProfile.ownedRepairKits > 0)
            {
                --playerProfile.ownedRepairKits;
            }
            else
            {
                return; // not enough resources
            }
        }

        selectedData.FixOrHeal(1);

        // The cost is negated and passed as an int so that AddCurrency subtracts it from cash.
        playerProfile.AddCurrency((int)-cost, 0);

        UpdateProfilePage(false);
    }

    /// <summary>
    /// Returns every equipped item to the inventory except items of type BODY, FRAME, HEAD or TIRE,
    /// which stay fitted. The check is on the item's type, not on the slot it sits in.
    /// </summary>
    public void UnequipAllSockets()
    {
        if (selectedData == null)
        {
            return;
        }
        foreach (EquipmentSlot slot in selectedData.equipment.GetKeys())
        {
            ItemInstance item = selectedData.equipment.GetValue(slot);
            if (item == null)
            {
                continue;
            }
            switch (item.core.slot)
            {
                case ItemType.BODY:
                case ItemType.FRAME:
                case ItemType.HEAD:
                case ItemType.TIRE:
                    break;
                default:
                    UnequipItemAt(slot);
                    break;
            }
        }
        UpdateProfilePage(false);
    }

    /// <summary>
    /// Unlike UnequipAllSockets, this checks the selected slot. HEAD and BODY slots are never
    /// emptied, and the page redraws only when an item is removed.
    /// </summary>
    public void UnequipSelectedSocket()
    {
        if (selectedData == null)
        {
            Debug.Log("unequip selected slot");
            return;
        }
        switch (selectedEquipmentSlot)
        {
            case EquipmentSlot.HEAD:
            case EquipmentSlot.BODY:
                Debug.Log("head or body");
                break;
            default:
                UnequipItemAt(selectedEquipmentSlot);
                Debug.Log("update - false");
                UpdateProfilePage(false);
                break;
        }
    }

    /// <summary>
    /// Adds the item to the inventory before clearing the slot. It does not redraw, so callers must
    /// call UpdateProfilePage afterwards.
    /// </summary>
    private void UnequipItemAt(EquipmentSlot slot)
    {
        if (selectedData == null)
        {
            return;
        }
        ItemInstance item = selectedData.equipment.GetValue(slot);
        if (item == null)
        {
            return;
        }
        playerProfile.items.Add(item);
        selectedData.equipment.RemoveValue(slot);
    }

    abstract protected void UpdateBars();

    public abstract void SellElement();

    /// <summary>
    /// Maps the slot to its default item type, lists non-null inventory items of that type from a
    /// snapshot of the inventory, and passes a pick handler to the filter view.
    /// </summary>
    protected void OnClickOnItemEquipmentSlot(EquipmentSlot slot)
    {
        selectedEquipmentSlot = slot;
        ItemType slotItemType = GameDataProvider.GetDefaultItemTypeFromEquipmentSlot(slot);
        List<ItemInstance> items = playerProfile.items.ToList().FindAll(item => item != null && item.core.slot == slotItemType);
        itemFilterController.Render(items, (itemInstance, itemView) =>
        {
            // Reads selectedEquipmentSlot when the item is picked, not when the list was built.
            // Any item displaced by EquipItem goes back into the inventory.
            ItemInstance previousItem = selectedData.EquipItem(itemInstance, selectedEquipmentSlot);
            playerProfile.items.Remove(itemInstance);
            if (previousItem != null)
            {
                playerProfile.items.Add(previousItem);
            }
            UpdateProfilePage(false);
        });
    }
}
