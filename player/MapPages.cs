/*
 * Builds five folder pages under the Map scene's Pages object, each an inactive child holding its
 * page script, and fills named fields on those scripts with the children, prefabs, toggles and
 * buttons made here. Build first makes three shared prefabs and keeps them in static fields,
 * because the page builders after it read them. The two profile pages share BuildProfile and
 * differ in their slot list and in the heal or repair button. EquippedItemView keeps each profile
 * slot's renderer matched, once per frame, to what the figure wears there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the folder's pages of the Map scene: drivers manager, driver and car profiles, shop and
/// race manager. Only what the page scripts need beyond Wiring is written here: the objects they
/// count or look up, prefabs with extra components, toggle groups and the buttons wired to the
/// pages' public methods. Text and Image fields are left to Wiring (named after the field).
/// </summary>
public static class MapPages
{
    /// <summary>
    /// This order is the order of the slot toggles under Slots and of equipmentSlotList.
    /// </summary>
    static readonly EquipmentSlot[] DriverSlots =
        { EquipmentSlot.HEAD, EquipmentSlot.BODY, EquipmentSlot.HAT, EquipmentSlot.TORSO, EquipmentSlot.LEGS, EquipmentSlot.FEET, EquipmentSlot.HANDS };
    static readonly EquipmentSlot[] CarSlots =
        { EquipmentSlot.FRAME, EquipmentSlot.ENGINE, EquipmentSlot.ORNAMENT, EquipmentSlot.FLAIR, EquipmentSlot.TIRE_BACK, EquipmentSlot.TIRE_FRONT };
    /// <summary>
    /// Each IconRow gets this many icon children, named 0 to 5.
    /// </summary>
    const int IconsPerRow = 6;

    /// <summary>
    /// Set at the start of Build and read by the page builders after it; until Build runs they are
    /// null.
    /// </summary>
    static PageAbilityIconTooltipRenderer abilityTooltip;
    static ItemTooltipRenderer itemTooltip;
    static TraitEntryView traitEntry;

    public static void Build(GameObject pages, MapManager mapManager)
    {
        abilityTooltip = Wiring.Prefab("AbilityTooltip", typeof(PageAbilityIconTooltipRenderer)).GetComponent<PageAbilityIconTooltipRenderer>();
        itemTooltip = Wiring.Prefab("ItemTooltip", typeof(ItemTooltipRenderer)).GetComponent<ItemTooltipRenderer>();
        traitEntry = Wiring.Prefab("TraitEntry", typeof(TraitEntryView)).GetComponent<TraitEntryView>();

        BuildDriversManager(Page(pages, "DriversManager", typeof(DriversManagerPage)));
        BuildDriverProfile(Page(pages, "DriverProfile", typeof(DriverProfilePageManager), typeof(ToggleGroup)));
        BuildCarProfile(Page(pages, "CarProfile", typeof(CarProfilePageManager), typeof(ToggleGroup)));
        BuildShop(Page(pages, "Shop", typeof(ShopManagerPage)));
        BuildRaceManager(Page(pages, "RaceManager", typeof(RaceManagerPage)));
    }

    static GameObject Page(GameObject pages, string name, params Type[] components)
    {
        GameObject page = Wiring.Child(pages, name, components);
        // Each page is created inactive.
        page.SetActive(false);
        return page;
    }

    static void BuildDriversManager(GameObject go)
    {
        DriversManagerPage page = go.GetComponent<DriversManagerPage>();

        // Both filters share the Filters group, and All starts on.
        ToggleGroup filters = Wiring.Child<ToggleGroup>(go, "Filters");
        Toggle all = MakeToggle(filters.gameObject, "All", filters, "All");
        all.isOn = true;
        Wiring.Set(page, "allFilter", all);
        Wiring.Set(page, "hoboFilter", MakeToggle(filters.gameObject, "Hobos", filters, "Hobos"));

        // Favourite slots: picking one makes the next driver clicked that slot's favourite; off picks none.
        ToggleGroup slots = Wiring.Child<ToggleGroup>(go, "Slots");
        var elites = new System.Collections.Generic.List<Toggle>();
        // Five slots, 0 to 4. The index is copied each pass so each listener reports its own
        // number and not the loop's final value, 5. On sends the slot's index, off sends -1.
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            Toggle slot = MakeToggle(slots.gameObject, i.ToString(), slots, null, typeof(EquipmentRenderer));
            slot.onValueChanged.AddListener(isOn => page.ClickOnEliteButton(isOn ? index : -1));
            elites.Add(slot);
        }
        Wiring.Set(page, "elites", elites);

        GameObject drivers = Wiring.Child(go, "Drivers", typeof(RectTransform), typeof(GridLayoutGroup));
        GridLayoutGroup grid = drivers.GetComponent<GridLayoutGroup>();
        // Cells are 100 by 120, with a constraint count of 5.
        grid.cellSize = new Vector2(100, 120);
        grid.constraintCount = 5;
        Wiring.Set(page, "driversContainer", grid);

        DriverManagerDriverTooltipRenderer tooltip = Wiring.Prefab("DriverTooltip", typeof(DriverManagerDriverTooltipRenderer))
            .GetComponent<DriverManagerDriverTooltipRenderer>();
        // Each driver view carries its own tooltip component, pointed at the DriverTooltip prefab;
        // the page gets the view's renderer.
        GameObject view = Wiring.Prefab("Driver", typeof(EquipmentRenderer), typeof(Button), typeof(DriverManagerDriverTooltip));
        Wiring.Set(view.GetComponent<DriverManagerDriverTooltip>(), "tooltipPrefab", tooltip);
        Wiring.Set(page, "driverViewRenderer", view.GetComponent<EquipmentRenderer>());
    }

    static void BuildDriverProfile(GameObject go)
    {
        DriverProfilePageManager page = go.GetComponent<DriverProfilePageManager>();
        // "Heal" is both the button's name and its label; the car page uses "Repair".
        BuildProfile(go, page, DriverSlots, "Heal");
        Wiring.Set(page, "traitGrid", Wiring.Child(go, "Traits"));
        Wiring.Set(page, "traitGridView", traitEntry);
    }

    static void BuildCarProfile(GameObject go)
    {
        CarProfilePageManager page = go.GetComponent<CarProfilePageManager>();
        BuildProfile(go, page, CarSlots, "Repair");
        // The car page's traitLabel is the Text child named Origin.
        Wiring.Set(page, "traitLabel", Wiring.Child<Text>(go, "Origin"));
    }

    /// <summary>The parts both profile pages share (AbstractProfilePageManager's fields).</summary>
    static void BuildProfile(GameObject go, AbstractProfilePageManager page, EquipmentSlot[] slots, string healText)
    {
        EquipmentRenderer figure = Wiring.Child<EquipmentRenderer>(go, "View");
        Wiring.Set(page, "viewRenderer", figure);
        InputField name = Wiring.Child<InputField>(go, "Name");
        // The edited text is not passed on; UpdateNameFromEdit is called with no argument when
        // editing ends.
        name.onEndEdit.AddListener(text => page.UpdateNameFromEdit());
        Wiring.Set(page, "viewRendererName", name);

        // Prev and Next get no listener here, only their labels.
        Wiring.Set(page, "prevElement", Wiring.SoundButton(go, "Prev", null, "<"));
        Wiring.Set(page, "nextElement", Wiring.SoundButton(go, "Next", null, ">"));
        Wiring.Set(page, "elementsContainer", Wiring.Child(go, "Thumbnails"));
        Wiring.Set(page, "elementsContainerPrefab", Wiring.Prefab("Thumbnail", typeof(EquipmentRenderer)).GetComponent<EquipmentRenderer>());

        // One toggle per slot in the page's group; each also shows the item worn there, for its tooltip.
        ToggleGroup group = go.GetComponent<ToggleGroup>();
        GameObject slotsRoot = Wiring.Child(go, "Slots");
        var slotList = new System.Collections.Generic.List<ProfileEquipmentSlot>();
        // Each toggle is named after its slot, such as HEAD, and uses the ToggleGroup that Page
        // added on the profile page itself, so at most one slot is on.
        foreach (EquipmentSlot slot in slots)
        {
            Toggle toggle = MakeToggle(slotsRoot, slot.ToString(), group, null,
                typeof(ProfileEquipmentSlot), typeof(EquipmentRenderer), typeof(ProfileItemTooltip), typeof(EquippedItemView));
            ProfileEquipmentSlot profileSlot = toggle.GetComponent<ProfileEquipmentSlot>();
            profileSlot.equipmentSlot = slot;
            profileSlot.label = Wiring.Child<Text>(toggle.gameObject, "Slot");
            // The label shows the slot's description.
            profileSlot.label.text = slot.GetDescription();
            Wiring.Set(toggle.GetComponent<ProfileItemTooltip>(), "tooltipPrefab", itemTooltip);
            EquippedItemView worn = toggle.GetComponent<EquippedItemView>();
            // The figure is the page's View renderer; EquippedItemView reads the worn item from
            // it.
            worn.figure = figure;
            worn.slot = slot;
            slotList.Add(profileSlot);
        }
        Wiring.Set(page, "equipmentSlotList", slotList);

        // The inventory list of the selected slot's type; clicking an item equips it.
        GameObject items = Wiring.Child(go, "Items", typeof(ItemFilterController));
        // The item filter gets the List child as its container and the Item prefab's renderer as
        // its view.
        Wiring.Set(items.GetComponent<ItemFilterController>(), "container", Wiring.Child(items, "List"));
        GameObject itemView = Wiring.Prefab("Item", typeof(EquipmentRenderer), typeof(Button), typeof(ProfileItemTooltip));
        Wiring.Set(itemView.GetComponent<ProfileItemTooltip>(), "tooltipPrefab", itemTooltip);
        Wiring.Set(items.GetComponent<ItemFilterController>(), "itemViewPrefab", itemView.GetComponent<EquipmentRenderer>());
        Wiring.Set(page, "itemFilterController", items.GetComponent<ItemFilterController>());

        // Three seat rows; seat 0, 1 and 2 are Wheels, Shotgun and Support.
        Wiring.Set(page, "driverSeat0AbilityContainer", IconRow(go, "WheelsAbilities"));
        Wiring.Set(page, "driverSeat1AbilityContainer", IconRow(go, "ShotgunAbilities"));
        Wiring.Set(page, "driverSeat2AbilityContainer", IconRow(go, "SupportAbilities"));

        // Calls RepairOrHeal; Unequip and UnequipAll call the slot methods below.
        Wiring.SoundButton(go, healText, page.RepairOrHeal, healText);
        Wiring.SoundButton(go, "Unequip", page.UnequipSelectedSocket, "Unequip");
        Wiring.SoundButton(go, "UnequipAll", page.UnequipAllSockets, "Unequip all");
        // The Sell button's GameObject is stored, not the Button.
        Wiring.Set(page, "sellButton", Wiring.SoundButton(go, "Sell", page.SellElement, "Sell").gameObject);
    }

    static void BuildShop(GameObject go)
    {
        // The driver half and the car half are built alike, and both reuse the trait entry prefab
        // as their ability prefab.
        ShopManagerPage page = go.GetComponent<ShopManagerPage>();
        Wiring.Set(page, "driverRenderer", Wiring.Child<EquipmentRenderer>(go, "Driver"));
        Wiring.Set(page, "driverContainer", Wiring.Child<ToggleGroup>(go, "Drivers"));
        Wiring.Set(page, "driverItemPrefab", Wiring.Prefab("ShopDriver", typeof(EquipmentRenderer), typeof(Toggle)).GetComponent<EquipmentRenderer>());
        Wiring.Set(page, "driverAbilityContainer", IconRow(go, "DriverAbilities"));
        Wiring.Set(page, "driverAbilityPrefab", traitEntry);
        Wiring.Set(page, "driverTraitGrid", Wiring.Child(go, "DriverTraits"));
        // Hire and Buy get no listener here.
        Wiring.Set(page, "hireDriver", Wiring.SoundButton(go, "Hire", null, "Hire"));

        Wiring.Set(page, "carRenderer", Wiring.Child<EquipmentRenderer>(go, "Car"));
        Wiring.Set(page, "carContainer", Wiring.Child<ToggleGroup>(go, "Cars"));
        Wiring.Set(page, "carItemPrefab", Wiring.Prefab("ShopCar", typeof(EquipmentRenderer), typeof(Toggle)).GetComponent<EquipmentRenderer>());
        Wiring.Set(page, "carAbilityContainer", IconRow(go, "CarAbilities"));
        Wiring.Set(page, "carAbilityPrefab", traitEntry);
        Wiring.Set(page, "buyCar", Wiring.SoundButton(go, "Buy", null, "Buy"));
    }

    static void BuildRaceManager(GameObject go)
    {
        RaceManagerPage page = go.GetComponent<RaceManagerPage>();
        // Reward items carry an item tooltip that uses the shared ItemTooltip prefab.
        GameObject reward = Wiring.Prefab("Reward", typeof(EquipmentRenderer), typeof(ProfileItemTooltip));
        Wiring.Set(reward.GetComponent<ProfileItemTooltip>(), "tooltipPrefab", itemTooltip);
        Wiring.Set(page, "rewardItemPrefab", reward.GetComponent<EquipmentRenderer>());
        Wiring.Set(page, "rewardItemContainer", Wiring.Child(go, "Rewards"));
        Wiring.Set(page, "prevRaceButton", Wiring.SoundButton(go, "PrevRace", null, "<"));
        Wiring.Set(page, "nextRaceButton", Wiring.SoundButton(go, "NextRace", null, ">"));

        Wiring.Set(page, "characterRendererPrefab", Wiring.Prefab("Crew", typeof(EquipmentRenderer)).GetComponent<EquipmentRenderer>());
        // The child name Car here holds the selected vehicle on this page.
        Wiring.Set(page, "characterSelected", Wiring.Child<EquipmentRenderer>(go, "Character"));
        Wiring.Set(page, "characterContainer", Wiring.Child(go, "Characters"));
        Wiring.Set(page, "prevCharacterButton", Wiring.SoundButton(go, "PrevDriver", null, "<"));
        Wiring.Set(page, "nextCharacterButton", Wiring.SoundButton(go, "NextDriver", null, ">"));

        Wiring.Set(page, "vehicleRendererPrefab", Wiring.Prefab("Vehicle", typeof(EquipmentRenderer)).GetComponent<EquipmentRenderer>());
        Wiring.Set(page, "vehicleSelected", Wiring.Child<EquipmentRenderer>(go, "Car"));
        Wiring.Set(page, "vehicleContainer", Wiring.Child(go, "Cars"));
        Wiring.Set(page, "prevCarButton", Wiring.SoundButton(go, "PrevCar", null, "<"));
        Wiring.Set(page, "nextCarButton", Wiring.SoundButton(go, "NextCar", null, ">"));

        // The three seats: the renderer on each shows its driver, the group keeps one seat active.
        ToggleGroup seats = Wiring.Child<ToggleGroup>(go, "Seats");
        // Seat names follow the field numbers: driverSlot1 is Shotgun.
        string[] seatNames = { "Wheels", "Shotgun", "Support" };
        for (int i = 0; i < 3; i++)
            Wiring.Set(page, "driverSlot" + i, MakeToggle(seats.gameObject, seatNames[i], seats, null, typeof(EquipmentRenderer)));

        // One ability icon prefab with its tooltip, which uses the shared AbilityTooltip prefab.
        GameObject icon = Wiring.Prefab("AbilityIcon", typeof(PageAbilityIcon), typeof(PageAbilityIconTooltip));
        Wiring.Set(icon.GetComponent<PageAbilityIconTooltip>(), "tooltipPrefab", abilityTooltip);
        Wiring.Set(page, "abilityIconPrefab", icon.GetComponent<PageAbilityIcon>());
        Wiring.Set(page, "abilityContainer", Wiring.Child(go, "Abilities"));
        Wiring.Set(page, "startRaceButton", Wiring.SoundButton(go, "Start", null, "Start race"));
    }

    static Toggle MakeToggle(GameObject parent, string name, ToggleGroup group, string text, params Type[] extra)
    {
        // Extra components are added in the order given. With null text, no Text child is made.
        Toggle toggle = Wiring.Child<Toggle>(parent, name);
        foreach (Type t in extra) toggle.gameObject.AddComponent(t);
        toggle.group = group;
        if (text != null) Wiring.Child<Text>(toggle.gameObject, "Text").text = text;
        return toggle;
    }

    /// <summary>A row of ability icons, each with its tooltip; the pages fill the icons in order.</summary>
    static GameObject IconRow(GameObject parent, string name)
    {
        // Icons get names 0 to 5 and are not filled here.
        GameObject row = Wiring.Child(parent, name);
        for (int i = 0; i < IconsPerRow; i++)
        {
            GameObject icon = Wiring.Child(row, i.ToString(), typeof(PageAbilityIcon), typeof(PageAbilityIconTooltip));
            Wiring.Set(icon.GetComponent<PageAbilityIconTooltip>(), "tooltipPrefab", abilityTooltip);
        }
        return row;
    }
}

/// <summary>
/// Shows on a profile's slot toggle the item its figure wears in that slot, as the layout's slot
/// views do, so hovering the slot gives that item's tooltip.
/// </summary>
public class EquippedItemView : MonoBehaviour
{
    /// <summary>
    /// Set by BuildProfile to the profile page's View renderer.
    /// </summary>
    public EquipmentRenderer figure;
    public EquipmentSlot slot;

    /// <summary>
    /// Runs every frame but renders again only when the worn item changes, compared by reference.
    /// With no instance on the figure, the item is null and the view is cleared with an empty
    /// label.
    /// </summary>
    void Update()
    {
        CharacterOrVehicleInstance data = figure.driverOrCarInstance;
        ItemInstance item = data == null ? null : data.GetItemFromSlot(slot);
        EquipmentRenderer view = GetComponent<EquipmentRenderer>();
        if (view.itemInstance == item) return;
        view.RenderItem(item);
        if (item == null) view.SetLabel("");
    }
}
