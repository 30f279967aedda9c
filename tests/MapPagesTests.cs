/*
 * Drives the map's folder pages through Play's scripted input ("click", "hover", "type", "leave",
 * "wait"), then checks both the shared PlayerProfileModel and the text the pages render. Each test
 * begins with Play.ToMap and usually opens a page through the HUD home button and a bookmark
 * index. Most expected values are read from the profile when the assertion runs. The exceptions
 * are cash, damage and kit counts, which the tests set themselves. The Engine collection keeps
 * these tests from running in parallel with other tests in that collection.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The folder's pages: drivers manager, driver and car profiles, shop, race manager.</summary>
[Collection("Engine")]
public class MapPagesTests
{
    /// <summary>
    /// Pages are addressed by their scene hierarchy path, so renaming any GameObject on the way
    /// breaks these strings.
    /// </summary>
    const string P = "Map/Canvas/Folder/Pages/";
    /// <summary>
    /// Tooltips are spawned under this node as "(Clone)" children. The tests read them by that name
    /// and count children to confirm they were removed.
    /// </summary>
    const string Tips = "Map/Canvas/Tooltips/";

    /// <summary>
    /// Looked up on every access, so it refers to the MapManager in the scene that is loaded at the
    /// time, not one captured earlier.
    /// </summary>
    static PlayerProfileModel Profile => Object.FindObjectOfType<MapManager>().playerProfile;
    /// <summary>
    /// Returns the driver or car that the EquipmentRenderer at the path is displaying. The tests
    /// compare it by reference, so it must be the profile's own instance.
    /// </summary>
    static CharacterOrVehicleInstance Shown(string path) => Play.Find<EquipmentRenderer>(path).driverOrCarInstance;
    /// <summary>
    /// Counts direct children only, not deeper descendants.
    /// </summary>
    static int Children(string path) => Play.Find(path).transform.childCount;
    /// <summary>
    /// A trait's description string is the key TraitSet lookups use for it.
    /// </summary>
    static string Key(CoreTrait trait) => trait.GetDescription();

    /// <summary>Map, then the folder on a page through the home button and that page's bookmark.</summary>
    static void OpenPage(int bookmark)
    {
        // Bookmark indices match the page order checked in MapTests: 0 Home, 1 Shop, 2
        // DriversManager, 3 DriverProfile, 4 CarProfile, 5 RaceManager.
        Play.ToMap();
        Play.Run("click Map/Canvas/HUD/Home", "click Map/Canvas/Folder/Bookmarks/" + bookmark);
    }

    static void OpenDriverProfile() => OpenPage(3);
    static void OpenCarProfile() => OpenPage(4);

    [Fact]
    public void DriversManagerSetsFavouritesFromSlotsAndOpensProfiles()
    {
        Play.ToMap();
        // Clicking the first favourite on the map opens the drivers manager directly, without
        // going through the home button.
        Play.Run("click Map/Canvas/Favourites/Fav0");
        var drivers = Profile.characters;
        Assert.True(Play.Find(P + "DriversManager").activeSelf);
        // The list holds one entry per owned driver.
        Assert.Equal(drivers.Count, Children(P + "DriversManager/Drivers"));
        Assert.Equal("Vacant", Play.Text(P + "DriversManager/Slots/2/textLabel"));

        // Clicking the slot arms a selection, so the driver click that follows assigns that driver
        // to slot 2 instead of opening the driver's profile.
        Play.Run("click " + P + "DriversManager/Slots/2", "click " + P + "DriversManager/Drivers/3");
        Assert.Same(drivers[3], Profile.eliteCharacters[2]);
        Assert.Equal(drivers[3].getName(), Play.Text(P + "DriversManager/Slots/2/textLabel"));
        // The favourite widget on the map is updated as well, so the page and the HUD both show
        // the same instance.
        Assert.Same(drivers[3], Play.Find<MapEliteCharacter>("Map/Canvas/Favourites/Fav2").characterInstance);

        // The same driver picked for another slot leaves the first one.
        Play.Run("click " + P + "DriversManager/Slots/0", "click " + P + "DriversManager/Drivers/3");
        Assert.Same(drivers[3], Profile.eliteCharacters[0]);
        Assert.Null(Profile.eliteCharacters[2]);
        Assert.Null(Play.Find<MapEliteCharacter>("Map/Canvas/Favourites/Fav2").characterInstance);

        Play.Run("hover " + P + "DriversManager/Drivers/1");
        CharacterInstance hovered = drivers[1];
        Assert.Equal(hovered.getName(), Play.Text(Tips + "DriverTooltip(Clone)/title"));
        // The tooltip's detail line is the driver's level followed by " hobo".
        Assert.Equal(hovered.level + " hobo", Play.Text(Tips + "DriverTooltip(Clone)/details"));
        Assert.Equal(hovered.RemainingHealth + " / " + hovered.MaxHealth, Play.Text(Tips + "DriverTooltip(Clone)/hpValues"));
        Assert.Equal(hovered.Experience + " / " + hovered.MaxExperience, Play.Text(Tips + "DriverTooltip(Clone)/xpValues"));
        Play.Run("leave " + P + "DriversManager/Drivers/1");
        // Leaving destroys the tooltip rather than hiding it, which is why the container must end
        // up with no children.
        Assert.Equal(0, Children("Map/Canvas/Tooltips"));

        // With no slot picked a driver opens its profile.
        Play.Run("click " + P + "DriversManager/Filters/Hobos", "click " + P + "DriversManager/Drivers/4");
        // The Hobos filter click clears the armed slot, so this driver click opens the profile
        // page on that driver.
        Assert.True(Play.Find(P + "DriverProfile").activeSelf);
        Assert.Same(drivers[4], Shown(P + "DriverProfile/View"));
    }

    [Fact]
    public void DriverProfileBrowsesRenamesAndShowsTraitsBarsAndAbilities()
    {
        OpenDriverProfile();
        var drivers = Profile.characters;
        string page = P + "DriverProfile/";
        Assert.Same(drivers[0], Shown(page + "View"));
        Assert.Equal(drivers[0].getName(), Play.Find<InputField>(page + "Name").text);
        // The strip holds five thumbnails centred on the shown driver and wraps around the list.
        // At index 0 it shows drivers Count-2, Count-1, 0, 1 and 2, so position 2 holds the
        // current driver.
        Assert.Equal(5, Children(page + "Thumbnails"));
        Assert.Same(drivers[drivers.Count - 2], Shown(page + "Thumbnails/0"));
        Assert.Same(drivers[0], Shown(page + "Thumbnails/2"));

        Play.Run("click " + page + "Prev");
        // Prev from index 0 wraps to the last driver. The two Next clicks then move Count-1 → 0 →
        // 1.
        Assert.Same(drivers[drivers.Count - 1], Shown(page + "View"));
        Play.Run("click " + page + "Next", "click " + page + "Next");
        CharacterInstance driver = drivers[1];
        Assert.Same(driver, Shown(page + "View"));

        Play.Run("type " + page + "Name Speedy");
        Assert.Equal("Speedy", driver.getName());
        // A type command with no text submits an empty name. This restores the birth name in both
        // the model and the input field.
        Play.Run("type " + page + "Name");
        Assert.Equal(driver.getBirthName(), driver.getName());
        Assert.Equal(driver.getBirthName(), Play.Find<InputField>(page + "Name").text);

        var data = Assets.Load().GameData;
        TraitSet traits = driver.GetCombinedTraits();
        // Trait names appear in the order of the filtered keys, and the first Text in each entry
        // holds the name.
        Assert.Equal(data.FilterTraitsBy(traits, false).GetKeys().Select(k => data.GetTraitFrom(k).name),
            Play.Find(page + "Traits").GetComponentsInChildren<TraitEntryView>().Select(v => v.GetComponentsInChildren<Text>()[0].text));
        var wheels = data.FilterTraitsBy(traits, VehicleSlot.WHEELS);
        var icons = Play.Find(page + "WheelsAbilities").GetComponentsInChildren<PageAbilityIcon>();
        // Icons past the wheel abilities must have a null key, so a short ability list leaves
        // blanks rather than stale icons.
        for (int i = 0; i < icons.Length; i++)
            Assert.Equal(i < wheels.Count ? wheels.GetKeys()[i] : null, icons[i].traitKeyname);
        Assert.Equal(driver.RemainingHealth + " / " + driver.MaxHealth, Play.Text(page + "healthLabel"));
        Assert.Equal(driver.Loyalty + " / " + driver.MaxLoyalty, Play.Text(page + "loyaltyLabel"));
        Assert.Equal(driver.Experience + " / " + driver.MaxExperience, Play.Text(page + "experienceLabel"));
        Assert.Equal(driver.level.ToString(), Play.Text(page + "levelLabel"));
    }

    [Fact]
    public void PickingAListedItemEquipsItAndReturnsTheReplacedOne()
    {
        OpenDriverProfile();
        string page = P + "DriverProfile/";
        CharacterInstance driver = Profile.characters[0];
        // The hats are captured before setup, and the test expects the picker to list them in this
        // order: hats[1] appears at List/0 once hats[0] is equipped.
        var hats = Profile.items.ToList().FindAll(i => i.core.slot == ItemType.HAT);
        ItemInstance oldHat = hats[0];
        // The hat is taken out of the inventory before being equipped, so the picker's count
        // leaves it out, just as an equip made from the page would.
        Profile.items.Remove(oldHat);
        driver.EquipItem(oldHat, EquipmentSlot.HAT);

        Play.Run("click " + page + "Slots/HAT");
        // The picker lists only the inventory items whose type matches the slot.
        Assert.Equal(hats.Count - 1, Children(page + "Items/List"));
        Play.Run("hover " + page + "Items/List/0");
        Assert.Equal(hats[1].getName(), Play.Text(Tips + "ItemTooltip(Clone)/title"));
        Assert.Equal(hats[1].GetDescription(), Play.Text(Tips + "ItemTooltip(Clone)/description"));

        Play.Run("click " + page + "Items/List/0");
        Assert.Same(hats[1], driver.GetItemFromSlot(EquipmentSlot.HAT));
        // Equipping swaps: the replaced hat returns to the inventory and the new one leaves it.
        Assert.Contains(oldHat, Profile.items.ToList());
        Assert.DoesNotContain(hats[1], Profile.items.ToList());
        Play.Run("hover " + page + "Slots/HAT");
        Assert.Equal(hats[1].getName(), Play.Text(Tips + "ItemTooltip(Clone)/title"));
    }

    [Fact]
    public void UnequipLeavesHeadAndBodyAndUnequipAllKeepsTheBaseParts()
    {
        OpenDriverProfile();
        string page = P + "DriverProfile/";
        CharacterInstance driver = Profile.characters[0];
        var hats = Profile.items.ToList().FindAll(i => i.core.slot == ItemType.HAT);
        ItemInstance hat = hats[0], head = hats[1];
        Profile.items.Remove(hat);
        driver.EquipItem(hat, EquipmentSlot.HAT);
        // The head item is a hat-type item put into the HEAD slot through the model, and it stays
        // in the inventory. The test only needs that slot filled.
        driver.EquipItem(head, EquipmentSlot.HEAD);

        Play.Run("click " + page + "Slots/HEAD", "click " + page + "Unequip");
        Assert.Same(head, driver.GetItemFromSlot(EquipmentSlot.HEAD));
        // Unequipping HAT clears the slot and returns the hat to the inventory, unlike HEAD above.
        Play.Run("click " + page + "Slots/HAT", "click " + page + "Unequip");
        Assert.Null(driver.GetItemFromSlot(EquipmentSlot.HAT));
        Assert.Contains(hat, Profile.items.ToList());

        OpenCarProfile();
        VehicleInstance car = Profile.vehicles[0];
        ItemInstance engine = Profile.items.ToList().Find(i => i.core.slot == ItemType.ENGINE);
        car.EquipItem(engine, EquipmentSlot.ENGINE);
        // The base-part slots are captured before UnequipAll so they can be compared afterwards:
        // the engine must go while frame and tires remain.
        var kept = new[] { EquipmentSlot.FRAME, EquipmentSlot.TIRE_BACK, EquipmentSlot.TIRE_FRONT }
            .Select(s => car.GetItemFromSlot(s)).ToArray();
        Play.Run("click " + P + "CarProfile/UnequipAll");
        Assert.Null(car.GetItemFromSlot(EquipmentSlot.ENGINE));
        Assert.Equal(kept, new[] { EquipmentSlot.FRAME, EquipmentSlot.TIRE_BACK, EquipmentSlot.TIRE_FRONT }.Select(s => car.GetItemFromSlot(s)));
    }

    [Fact]
    public void HealSpendsCashAndAMedkitOnlyWhenDamagedAndAffordable()
    {
        OpenDriverProfile();
        string heal = "click " + P + "DriverProfile/Heal";
        CharacterInstance driver = Profile.characters[0];
        var profile = Profile;
        // The driver is fully healed first, so the first click covers the undamaged case. That
        // click must leave cash at 5 and medkits at 10.
        driver.FixOrHeal(100);
        profile.cash = 5;
        Play.Run(heal);
        Assert.Equal((5u, 10u), (profile.cash, profile.ownedMedkits));

        driver.ApplyDamage(3);
        Play.Run(heal);
        // Trace: damage 3 → 2, cash 5 → 4, medkits 10 → 9. One click heals one point for one cash
        // and one medkit.
        Assert.Equal((4u, 9u, 2u), (profile.cash, profile.ownedMedkits, driver.GetDamage()));
        Assert.Equal(driver.RemainingHealth + " / " + driver.MaxHealth, Play.Text(P + "DriverProfile/healthLabel"));

        profile.cash = 0;
        Play.Run(heal);
        // With no cash the click is refused: neither the medkits nor the damage change.
        Assert.Equal((9u, 2u), (profile.ownedMedkits, driver.GetDamage()));
        profile.cash = 3;
        profile.ownedMedkits = 0;
        Play.Run(heal);
        // With cash but no medkits the click is refused as well.
        Assert.Equal((3u, 2u), (profile.cash, driver.GetDamage()));
    }

    [Fact]
    public void SellingADriverPaysItsLevelAndClearsItsFavouriteSlot()
    {
        OpenDriverProfile();
        var profile = Profile;
        CharacterInstance driver = profile.characters[0];
        profile.eliteCharacters[1] = driver;
        uint cash = profile.cash;
        int count = profile.characters.Count;
        Play.Run("click " + P + "DriverProfile/Sell");
        // The ?? covers both slots in one assertion. It fails if either slot still holds an item.
        Assert.Null(driver.GetItemFromSlot(EquipmentSlot.HAT) ?? driver.GetItemFromSlot(EquipmentSlot.TORSO));
        // The sale pays five cash per level. For example, a level-4 driver adds 20.
        Assert.Equal(cash + (uint)driver.level * 5, profile.cash);
        Assert.Equal(count - 1, profile.characters.Count);
        Assert.DoesNotContain(driver, profile.characters.GetValues());
        Assert.Null(profile.eliteCharacters[1]);
        // After the sale the view moves to whichever driver is now first in the list.
        Assert.Same(profile.characters[0], Shown(P + "DriverProfile/View"));

        while (profile.characters.Count > 4) profile.characters.Remove(profile.characters[0]);
        Play.Run("click " + P + "DriverProfile/Next");
        Assert.True(Play.Find(P + "DriverProfile/Sell").activeSelf);
        Play.Run("click " + P + "DriverProfile/Sell");
        Assert.Equal(3, profile.characters.Count);
        // With three drivers left, the Sell button is switched off.
        Assert.False(Play.Find(P + "DriverProfile/Sell").activeSelf);
    }

    [Fact]
    public void CarProfileShowsOriginTraitsAndRepairCostsFiveAndAKit()
    {
        OpenCarProfile();
        var data = Assets.Load().GameData;
        var profile = Profile;
        VehicleInstance car = profile.vehicles[0];
        Assert.Same(car, Shown(P + "CarProfile/View"));
        // The expected Origin text is built from the car's non-core traits that can spawn on
        // vehicles and are described as "origin", sorted by displaySort and joined with spaces.
        var origin = car.GetCombinedTraits().GetKeys().Select(data.GetTraitFrom)
            .Where(t => !t.isCore && t.canSpawnOnVehicle && t.description == "origin").OrderBy(t => t.displaySort).Select(t => t.name);
        Assert.Equal(string.Join(" ", origin), Play.Text(P + "CarProfile/Origin"));

        car.ApplyDamage(2);
        profile.cash = 7;
        Play.Run("click " + P + "CarProfile/Repair");
        // Trace: cash 7 → 2, repair kits 15 → 14, damage 2 → 1. One repair costs five cash and one
        // kit.
        Assert.Equal((2u, 14u, 1u), (profile.cash, profile.ownedRepairKits, car.GetDamage()));
        Assert.Equal(car.RemainingHealth + " / " + car.MaxHealth, Play.Text(P + "CarProfile/healthLabel"));
        Play.Run("click " + P + "CarProfile/Repair");
        // With only 2 cash, below the cost of five, the second repair is refused and nothing
        // changes.
        Assert.Equal((2u, 1u), (profile.cash, car.GetDamage()));

        Play.Run("click " + P + "CarProfile/Sell");
        // The car sells for five per trait in its combined set, added to the 2 cash left after the
        // repairs.
        Assert.Equal(2 + (uint)car.GetCombinedTraits().Count * 5, profile.cash);
        Assert.DoesNotContain(car, profile.vehicles.GetValues());
    }

    [Fact]
    public void ShopHiresForTheLevelAndSellsCarsForTheirTraitSum()
    {
        Play.ToMap();
        Play.Run("click Map/Canvas/HUD/Shop");
        var profile = Profile;
        string shop = P + "Shop/";
        // The shop lists one entry per driver in the shop.
        Assert.Equal(profile.shopCharacters.Count, Children(shop + "Drivers"));

        Play.Run("click " + shop + "Drivers/1");
        CharacterInstance driver = profile.shopCharacters[1];
        TraitSet traits = driver.GetCombinedTraits();
        Assert.Same(driver, Shown(shop + "Driver"));
        // Speed and cooldown are shown as GameDataProvider's conversions of the driver's core
        // trait levels, with " mph" and "%" appended.
        Assert.Equal(GameDataProvider.GetMaxSpeedFromLevel(traits.GetValue(Key(CoreTrait.CORE_MAX_SPEED))) + " mph", Play.Text(shop + "driverMaxSpeed"));
        Assert.Equal(GameDataProvider.GetCooldownReduction(traits.GetValue(Key(CoreTrait.CORE_COOLDOWN_REFRESH))) + "%", Play.Text(shop + "driverCooldown"));
        Assert.Equal("(" + driver.level + " CASH)", Play.Text(shop + "driverCost"));
        // Cash is set one below the driver's price, which equals the driver's level, so the hire
        // is refused and the driver stays in the shop.
        profile.cash = (uint)driver.level - 1;
        Play.Run("click " + shop + "Hire");
        Assert.Equal((uint)driver.level - 1, profile.cash);
        Assert.Contains(driver, profile.shopCharacters);
        profile.cash = 50;
        Play.Run("click " + shop + "Hire");
        Assert.Equal(50u - (uint)driver.level, profile.cash);
        // A successful hire moves the driver from the shop list into the owned drivers.
        Assert.Contains(driver, profile.characters.GetValues());
        Assert.DoesNotContain(driver, profile.shopCharacters);

        Play.Run("click " + shop + "Cars/2");
        VehicleInstance car = profile.shopVehicles[2];
        // A car costs the sum of its trait values. For example, traits valued 3, 2 and 4 make a
        // price of 9.
        int price = car.GetCombinedTraits().GetValues().Sum();
        Assert.Equal("(" + price + " CASH)", Play.Text(shop + "carCost"));
        profile.cash = (uint)price - 1;
        Play.Run("click " + shop + "Buy");
        Assert.Equal((uint)price - 1, profile.cash);
        Assert.DoesNotContain(car, profile.vehicles.GetValues());
        profile.cash = 100;
        Play.Run("click " + shop + "Buy");
        Assert.Equal(100u - (uint)price, profile.cash);
        Assert.Contains(car, profile.vehicles.GetValues());

        // The shop lists are emptied in the model, and reopening the shop re-renders it with
        // placeholder text and both buttons switched off.
        profile.shopCharacters.Clear();
        profile.shopVehicles.Clear();
        Play.Run("click Map/Canvas/HUD/Shop");
        Assert.Equal("Nobody here", Play.Text(shop + "Driver/textLabel"));
        Assert.Equal("Nothing here", Play.Text(shop + "Car/textLabel"));
        Assert.False(Play.Find(shop + "Hire").activeSelf);
        Assert.False(Play.Find(shop + "Buy").activeSelf);
    }

    [Fact]
    public void RaceManagerShowsTheRaceAndStartWritesItWithTheCrewAndLoadsTheRace()
    {
        OpenPage(5);
        var profile = Profile;
        string rm = P + "RaceManager/";
        RaceInstance race = profile.races[0];
        Assert.Equal(race.title, Play.Text(rm + "trackTitleTextField"));
        Assert.Equal(race.rewards.cash.ToString(), Play.Text(rm + "trackRewardCashValue"));
        // The rewards area holds one child per reward item.
        Assert.Equal(race.rewards.items.Count, Children(rm + "Rewards"));

        // PrevRace from the first race wraps to the last one, and PrevCar does the same for
        // vehicles.
        Play.Run("click " + rm + "PrevRace");
        race = profile.races[profile.races.Count - 1];
        Assert.Equal(race.description, Play.Text(rm + "trackDescriptionTextField"));
        Play.Run("click " + rm + "PrevCar");
        VehicleInstance car = profile.vehicles[profile.vehicles.Count - 1];
        Assert.Same(car, Shown(rm + "Car"));
        Assert.Equal(car.RemainingHealth + " / " + car.MaxHealth, Play.Text(rm + "vehicleHealthValue"));
        CharacterInstance driver = profile.characters[0];
        // The experience label belongs to drivers[0], the default wheels seat.
        Assert.Equal(driver.Experience + " / " + driver.MaxExperience, Play.Text(rm + "characterExperienceValue"));

        uint actions = profile.calendarModel.actionsRemaining;
        // Start writes the selection into the profile before the scene changes. That is why these
        // values can be checked right after Invoke and before the wait.
        Play.Find<Button>(rm + "Start").onClick.Invoke();
        Assert.Same(race, profile.selectedRaceModel);
        var crew = profile.characterAndVehicleInstance;
        // By default drivers 0, 1 and 2 take the wheels, shotgun and support seats, in that order.
        Assert.Equal(new[] { profile.characters[0], profile.characters[1], profile.characters[2] },
            new[] { crew.driverInstance, crew.shotgunInstance, crew.supportInstance });
        Assert.Same(car, crew.vehicleInstance);
        // Starting a race costs two calendar actions.
        Assert.Equal(actions - 2, profile.calendarModel.actionsRemaining);
        Play.Run("wait 0.02");
        // The scene name is checked only after the wait, because the Race scene is loaded after
        // the click.
        Assert.Equal("Race", EngineHost.SceneName);
    }

    [Fact]
    public void EachSeatRotatesThroughTheDriversNotSeatedElsewhere()
    {
        OpenPage(5);
        var drivers = Profile.characters;
        string rm = P + "RaceManager/";
        Play.Run("click " + rm + "Seats/Shotgun");
        var seen = new System.Collections.Generic.List<CharacterOrVehicleInstance>();
        // Count-2 clicks cycle the shotgun seat through every driver not seated at the wheels or
        // in support. With 10 drivers, 8 clicks visit those 8 drivers once each, in some order.
        for (int i = 0; i < drivers.Count - 2; i++)
        {
            Play.Run("click " + rm + "NextDriver");
            seen.Add(Shown(rm + "Seats/Shotgun"));
            // The large Character view follows the seat being edited.
            Assert.Same(seen[i], Shown(rm + "Character"));
        }
        Assert.Same(drivers[0], Shown(rm + "Seats/Wheels"));
        Assert.Same(drivers[2], Shown(rm + "Seats/Support"));
        // Both sides are sorted by uid, so the order of the rotation does not matter.
        Assert.Equal(drivers.GetValues().Where(d => d != drivers[0] && d != drivers[2]).OrderBy(d => d.uid),
            seen.Cast<CharacterInstance>().OrderBy(d => d.uid));

        Play.Run("click " + rm + "Seats/Support", "click " + rm + "PrevDriver");
        var support = Shown(rm + "Seats/Support");
        Assert.NotSame(drivers[2], support);
        // PrevDriver on the support seat also skips the drivers in the other two seats.
        Assert.DoesNotContain(support, new[] { Shown(rm + "Seats/Wheels"), Shown(rm + "Seats/Shotgun") });
    }

    [Fact]
    public void CooldownFigureComparesTheSupportSeatsAndTheCarsCooldownTrait()
    {
        Play.ToMap();
        var profile = Profile;
        string acc = Key(CoreTrait.CORE_ACCELERATION), cool = Key(CoreTrait.CORE_COOLDOWN_REFRESH);
        CharacterInstance support = profile.characters[2];
        VehicleInstance car = profile.vehicles[0];
        // Emptying equipment and replacing the trait sets makes the combined traits exactly the
        // values set here, so the figures do not depend on the loaded profile.
        support.equipment.Clear();
        support.characterTraits = new TraitSet();
        support.characterTraits.SetValue(acc, 4);
        support.characterTraits.SetValue(cool, 1);
        car.equipment.Clear();
        car.characterTraits = new TraitSet();
        car.characterTraits.SetValue(cool, 2);

        // The page is opened with the same clicks OpenPage uses, without running Play.ToMap again
        // after the changes above, so the page renders with these traits.
        Play.Run("click Map/Canvas/HUD/Home", "click Map/Canvas/Folder/Bookmarks/5");
        string rm = P + "RaceManager/";
        Assert.Equal("5", Play.Text(rm + "cooldownTextCharacter"));
        Assert.Equal("10", Play.Text(rm + "cooldownTextVehicle"));
        Assert.Equal("-10%", Play.Text(rm + "cooldownTextCombined"));
        // With the car's cooldown trait (2) above the support driver's (1), the arrow is on the
        // vehicle side only.
        Assert.True(Play.Find<Image>(rm + "cooldownArrowVehicle").enabled);
        Assert.False(Play.Find<Image>(rm + "cooldownArrowCharacter").enabled);
    }
}
