/*
 * Checks the map's HUD, markers, event popup, folder and view by scripted input, comparing the
 * loaded PlayerProfileModel with the rendered text. ActiveMarkers, PathOf, TextOf and Children
 * turn scene objects into hierarchy paths and texts that Play commands and assertions accept.
 * TestEvent and OpenAndChoose build an event with known effects and place it on a live event
 * marker, so each effect's row and profile change can be checked exactly. Wiring reads and writes
 * fields by name, which lets the tests force calendar state and reach renderer texts. Many
 * literals assume the profile the map loads with: 12 cash, 23 infamy, 10 medkits, 15 repair kits,
 * 3 races and 5 events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Map scene's screens run through the scene as the player runs them, and the rules under
// them: marker placement, day and week turns, event effect rows.
[Collection("Engine")]
public class MapTests
{
    const string C = "Map/Canvas/";
    const string Markers = C + "MapView/Markers/";

    /// <summary>
    /// Found afresh on each access, so it refers to the MapManager of the scene that is currently
    /// loaded.
    /// </summary>
    static MapManager Map => Object.FindObjectOfType<MapManager>();
    static PlayerProfileModel Profile => Map.playerProfile;
    static bool Active(string path) => Play.Find(path).activeInHierarchy;
    /// <summary>
    /// Total actions used since day zero. At a day turn, days grows by one and actionsRemaining
    /// refills to ACTIONS_PER_DAY, so the count still rises by exactly one per action spent.
    /// </summary>
    static uint Spent => Profile.calendarModel.days * CalendarModel.ACTIONS_PER_DAY - Profile.calendarModel.actionsRemaining;

    /// <summary>
    /// Inactive children are included and then filtered on activeSelf. A marker switched on is
    /// counted even while an ancestor is off, and switched-off markers are left out.
    /// </summary>
    static List<MapMarker> ActiveMarkers() =>
        Play.Find(C + "MapView/Markers").GetComponentsInChildren<MapMarker>(true).Where(m => m.gameObject.activeSelf).ToList();

    /// <summary>
    /// A marker's index is its sibling position, which matches the "Marker" + index names used for
    /// lookups.
    /// </summary>
    static int MarkerIndex(MapMarker marker) => marker.transform.GetSiblingIndex();

    /// <summary>
    /// Builds the full path from the root down, the form that Play commands and Play.Find take.
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>
    /// Returns the text of the first direct child with that name. First throws if there is no such
    /// child.
    /// </summary>
    static string TextOf(Transform t, string child) => t.Cast<Transform>().First(c => c.name == child).GetComponent<Text>().text;

    static List<Transform> Children(string path) => Play.Find(path).transform.Cast<Transform>().ToList();

    /// <summary>
    /// Builds an EASY event with a single choice whose single win result carries the given effects.
    /// The "&lt;br&gt;" in the description lets tests check its conversion to a newline.
    /// </summary>
    static EventInstance TestEvent(params (EventResultType type, string value)[] effects)
    {
        EventResult result = new EventResult { title = "Result", description = "Won<br>big" };
        foreach (var (type, value) in effects)
            result.rewardsAndPenalties.Add(new EventRewardOrPenalty { type = type, value = value });
        // dc 1: the enemy rolls 1, so the choice always wins.
        EventChoice choice = new EventChoice { text = "Go", dc = 1 };
        choice.resultsWin.Add(result);
        EventEntry entry = new EventEntry { uid = "test", title = "Test event", description = "A test" };
        entry.choices.Add(choice);
        return new EventInstance(entry, MapMarkerDifficulty.EASY);
    }

    /// <summary>Puts the event in place of one on the map, opens it and picks its first choice.</summary>
    static List<EventRewardOrPenaltyController> OpenAndChoose(EventInstance eventInstance)
    {
        // Takes the first event marker, swaps its event for the given one in the profile, and
        // re-renders the marker so clicking it opens the new event.
        MapMarker marker = ActiveMarkers().First(m => m.type == MapMarkerType.EVENT);
        // Removing the old event first keeps the event count where it was, which the effect tests
        // rely on.
        Profile.events.Remove(marker.eventInstance);
        Profile.events.Add(eventInstance);
        marker.Render(eventInstance);
        Play.Run("click " + PathOf(marker.transform), "click " + C + "Event/Question/Choices/0");
        // Returns the rows that the answer panel built after the choice.
        return Play.Find(C + "Event/Answer/Rows").GetComponentsInChildren<EventRewardOrPenaltyController>().ToList();
    }

    [Fact]
    public void ClockArmSpendsAnActionAndLabelsFollowTheProfile()
    {
        Play.ToMap();
        Assert.Equal("12", Play.Text(C + "HUD/Cash"));
        Assert.Equal("23", Play.Text(C + "HUD/Infamy"));
        Assert.Equal("Week: 2", Play.Text(C + "HUD/Week"));
        Assert.Equal("Day: 4", Play.Text(C + "HUD/Day"));

        // One click spends one action, leaving 2.
        Play.Run("click " + C + "HUD/ClockArm");
        Profile.cash = 40;
        Profile.infamy = 2;
        // Cash and infamy change only in the model, and the labels show the new values after the
        // wait, with no further input.
        Play.Run("wait 0.02");

        Assert.Equal(2u, Profile.calendarModel.actionsRemaining);
        Assert.Equal(90f, Play.Find(C + "HUD/ClockArm").transform.localEulerAngles.z);
        Assert.Equal("40", Play.Text(C + "HUD/Cash"));
        Assert.Equal("2", Play.Text(C + "HUD/Infamy"));
    }

    [Fact]
    public void TheDaysLastActionReplacesEveryRaceAndEventOnTheMarkers()
    {
        Play.ToMap();
        var races = Profile.races.GetValues();
        var events = Profile.events.GetValues();
        string weekly = Profile.calendarModel.GetWeeklyEventName();

        // The first two clicks stay within day 10. The third spends the day's last action and
        // turns the day.
        Play.Run("click " + C + "HUD/ClockArm", "click " + C + "HUD/ClockArm");
        Assert.Equal(10u, Profile.calendarModel.days);
        Play.Run("click " + C + "HUD/ClockArm");

        Assert.Equal(11u, Profile.calendarModel.days);
        Assert.Equal(CalendarModel.ACTIONS_PER_DAY, Profile.calendarModel.actionsRemaining);
        // The expected labels fit a Day that counts the days left in the week: days 10 shows 4, 11
        // shows 3, and 14 starts week 3 at 7.
        Assert.Equal("Day: 3", Play.Text(C + "HUD/Day"));
        Assert.Equal(3, Profile.races.Count);
        Assert.Equal(5, Profile.events.Count);
        // An empty intersection means none of the old races or events survive the day turn.
        Assert.Empty(Profile.races.GetValues().Intersect(races));
        Assert.Empty(Profile.events.GetValues().Intersect(events));
        // Three races plus five events give eight markers shown.
        Assert.Equal(8, ActiveMarkers().Count);
        // A day turn within a week keeps the weekly event.
        Assert.Equal(weekly, Profile.calendarModel.GetWeeklyEventName());
    }

    [Fact]
    public void TheWeeksTurnChangesTheWeeklyEventAndRestocksTheShop()
    {
        Play.ToMap();
        // The calendar's _days and _actionsRemaining fields are set to day 13 with one action
        // left, so a single click crosses into day 14, the first day of week 3.
        Wiring.Set(Profile.calendarModel, "_days", 13u);
        Wiring.Set(Profile.calendarModel, "_actionsRemaining", 1u);
        string weekly = Profile.calendarModel.GetWeeklyEventName();
        var shopDrivers = Profile.shopCharacters.ToList();
        var shopCars = Profile.shopVehicles.ToList();

        Play.Run("click " + C + "HUD/ClockArm");

        Assert.Equal("Week: 3", Play.Text(C + "HUD/Week"));
        Assert.Equal("Day: 7", Play.Text(C + "HUD/Day"));
        Assert.NotEqual(weekly, Profile.calendarModel.GetWeeklyEventName());
        Assert.Equal(3, Profile.shopCharacters.Count);
        Assert.Equal(3, Profile.shopVehicles.Count);
        // The shop is restocked with three new drivers and three new cars, and none of the old
        // ones remain.
        Assert.Empty(Profile.shopCharacters.Intersect(shopDrivers));
        Assert.Empty(Profile.shopVehicles.Intersect(shopCars));

        // Over many week turns the event is never NOTHING or the trailing COUNT.
        for (int i = 0; i < 40; i++)
        {
            Wiring.Set(Profile.calendarModel, "_days", 13u);
            Wiring.Set(Profile.calendarModel, "_actionsRemaining", 1u);
            Play.Run("click " + C + "HUD/ClockArm");
            // The raw eventUid field is read so that the drawn enum value itself is checked, not
            // just its display name.
            var drawn = Wiring.Get<WeeklyRandomEvents>(Profile.calendarModel, "eventUid");
            Assert.NotEqual(WeeklyRandomEvents.NOTHING, drawn);
            Assert.NotEqual(WeeklyRandomEvents.COUNT, drawn);
        }
    }

    [Fact]
    public void RacesAndEventsSitOnMarkersThatAllowThemAndShowTheirTooltip()
    {
        Play.ToMap();
        var shown = ActiveMarkers();

        Assert.Equal(8, shown.Count);
        foreach (MapMarker marker in shown)
        {
            int i = MarkerIndex(marker);
            // Markers 0-3 and 10 take races; 4-9 take events (8 lists EVENT on both lists: the whitelist decides).
            if (marker.type == MapMarkerType.RACE) Assert.Contains(i, new[] { 0, 1, 2, 3, 10 });
            else Assert.InRange(i, 4, 9);
        }
        foreach (RaceInstance race in Profile.races.GetValues())
            Assert.Same(race, Play.Find<MapMarker>(Markers + "Marker" + race.mapMarkerIndex).raceInstance);
        foreach (EventInstance ev in Profile.events.GetValues())
            Assert.Same(ev, Play.Find<MapMarker>(Markers + "Marker" + ev.mapMarkerIndex).eventInstance);

        MapMarker raceMarker = shown.First(m => m.type == MapMarkerType.RACE);
        Play.Run("hover " + PathOf(raceMarker.transform));
        var tooltips = Children(C + "Tooltips");
        // Hovering a marker spawns exactly one tooltip, whose title and description are read from
        // the renderer's fields.
        Assert.Single(tooltips);
        Assert.Equal(raceMarker.raceInstance.title, Wiring.Get<Text>(tooltips[0].GetComponent<EventTooltipRenderer>(), "title").text);
        Assert.Equal(raceMarker.raceInstance.description, Wiring.Get<Text>(tooltips[0].GetComponent<EventTooltipRenderer>(), "description").text);
        Play.Run("leave " + PathOf(raceMarker.transform));
        Assert.Empty(Children(C + "Tooltips"));
    }

    [Fact]
    public void AnEventBeyondTheFreeAllowedMarkersStaysUnplaced()
    {
        Play.ToMap();
        Map.AddEvent();
        Map.AddEvent();

        // Six markers allow events; the seventh event keeps index -1 and shows nowhere.
        Assert.Equal(6, ActiveMarkers().Count(m => m.type == MapMarkerType.EVENT));
        Assert.Equal(-1, Profile.events.GetValues().Last().mapMarkerIndex);
        // The extra events do not spill onto race markers: three races stay on markers.
        Assert.Equal(3, ActiveMarkers().Count(m => m.type == MapMarkerType.RACE));
    }

    [Fact]
    public void ARaceMarkerOpensTheRaceManagerOnItsRace()
    {
        Play.ToMap();
        MapMarker marker = ActiveMarkers().First(m => m.type == MapMarkerType.RACE);

        Play.Run("click " + PathOf(marker.transform));

        // Clicking a race marker opens the folder straight on the race manager, with Home hidden,
        // and loads that marker's race.
        Assert.True(Play.Find<FolderPopupManager>(C + "Folder").isFolderOpened);
        Assert.True(Active(C + "Folder/Pages/RaceManager"));
        Assert.False(Active(C + "Folder/Pages/Home"));
        var page = Play.Find<RaceManagerPage>(C + "Folder/Pages/RaceManager");
        Assert.Equal(marker.raceInstance.title, Wiring.Get<Text>(page, "trackTitleTextField").text);
    }

    [Fact]
    public void AnEventMarkerShowsTheEventAndAChoiceShowsRollsAndAppliedRows()
    {
        Play.ToMap();
        MapMarker marker = ActiveMarkers().First(m => m.type == MapMarkerType.EVENT);
        EventInstance ev = marker.eventInstance;

        Play.Run("click " + PathOf(marker.transform));

        Assert.True(Active(C + "Event/Question"));
        Assert.Equal(ev.eventEntry.title, Play.Text(C + "Event/Title"));
        Assert.Equal(ev.eventEntry.description, Play.Text(C + "Event/Question/Description"));
        var choices = Children(C + "Event/Question/Choices");
        Assert.InRange(choices.Count, 1, 3);
        // Choices are numbered from "1)".
        Assert.Equal("1)", TextOf(choices[0], "Number"));
        // Opening an event consumes it. It leaves the profile, and its marker is switched off
        // before any choice is made.
        Assert.DoesNotContain(ev, Profile.events.GetValues());
        Assert.False(marker.gameObject.activeSelf);

        // The choice is matched by its shown text rather than assuming the display order matches
        // the list order.
        EventChoice choice = ev.eventEntry.choices.GetValues().First(c => c.text == TextOf(choices[0], "Text"));
        Play.Run("click " + C + "Event/Question/Choices/0");

        Assert.False(Active(C + "Event/Question"));
        Assert.True(Active(C + "Event/Answer"));
        Assert.InRange(int.Parse(Play.Text(C + "Event/Answer/YourRoll")), 1, 20);
        // Max(1, dc) keeps the range valid if dc is below 1, so an enemy roll of 1 still passes.
        Assert.InRange(int.Parse(Play.Text(C + "Event/Answer/EnemyRoll")), 1, System.Math.Max(1, choice.dc));
        // Whether the roll won or lost is not known in advance, so the result is found by its
        // text, with "<br>" turned into the newline the page shows.
        EventResult result = choice.resultsWin.Concat(choice.resultsLose)
            .First(r => r.description.Replace("<br>", "\n") == Play.Text(C + "Event/Answer/Text"));
        // LOYALTY effects produce no row, so they are left out of the count.
        Assert.Equal(result.rewardsAndPenalties.Count(r => r.type != EventResultType.LOYALTY), Children(C + "Event/Answer/Rows").Count);

        uint spent = Spent;
        Play.Run("click " + C + "Event/Close");
        Assert.False(Play.Find(C + "Event").activeSelf);
        // Closing the answer spends one action.
        Assert.Equal(spent + 1, Spent);
    }

    [Fact]
    public void EachEffectShowsOneRowAndIsAppliedToTheProfile()
    {
        Play.ToMap();
        var xp = Profile.characters.GetValues().ToDictionary(c => c, c => c.Experience);
        int items = Profile.items.Count, shopCars = Profile.shopVehicles.Count, shopDrivers = Profile.shopCharacters.Count;

        // Twelve effects, one of them LOYALTY, give eleven rows. The rows keep the order of the
        // effects, which the indexes below rely on.
        var rows = OpenAndChoose(TestEvent((EventResultType.CASH, "5"), (EventResultType.INFAMY, "-30"),
            (EventResultType.TIME, "1"), (EventResultType.DRIVER_XP, "4"), (EventResultType.LOYALTY, "1"),
            (EventResultType.MEDKIT, "-50"), (EventResultType.REPAIRKIT, "2"), (EventResultType.RACE, "1"),
            (EventResultType.EVENT, "1"), (EventResultType.SHOP_CAR, "1"), (EventResultType.SHOP_DRIVER, "1"),
            (EventResultType.ITEM, "hat")));

        Assert.Equal("Won\nbig", Play.Text(C + "Event/Answer/Text"));
        Assert.Equal(new[] { "Cash +5", "Infamy -30", "Turns +1", "XP +4", "Medkits -50", "Repairkits +2", "New Race!",
            "New Event!", "New shop car!", "New shop driver!" }, rows.Take(10).Select(r => r.label.text));
        Assert.Equal(11, rows.Count);
        // Cash 12 + 5 = 17. Infamy 23 - 30 stops at 0.
        Assert.Equal(17u, Profile.cash);
        Assert.Equal(0u, Profile.infamy);
        Assert.Equal(2u, Profile.calendarModel.actionsRemaining);
        // The XP row's renderer shows which driver gained the experience, so the check uses that
        // driver rather than a fixed one.
        var driver = (CharacterInstance)rows[3].driverRenderer.driverOrCarInstance;
        Assert.True(rows[3].driverRenderer.gameObject.activeSelf);
        Assert.Equal(xp[driver] + 4, driver.Experience);
        // Medkits 10 - 50 stop at 0, and repair kits 15 + 2 = 17.
        Assert.Equal(0u, Profile.ownedMedkits);
        Assert.Equal(17u, Profile.ownedRepairKits);
        // Races 3 + 1 = 4. Events stay at 5 because the opened event left the profile while the
        // EVENT effect added one.
        Assert.Equal(4, Profile.races.Count);
        Assert.Equal(5, Profile.events.Count);
        Assert.Equal(shopCars + 2, Profile.shopVehicles.Count);
        Assert.Equal(shopDrivers + 1, Profile.shopCharacters.Count);
        Assert.Equal(items + 1, Profile.items.Count);
        // The ITEM row shows the created item, a HAT, with its name as the label.
        ItemInstance item = rows[10].itemRenderer.itemInstance;
        Assert.Equal(ItemType.HAT, item.core.slot);
        Assert.Equal(item.getName(), rows[10].label.text);
        // Each row switches on only the icon for its own effect type.
        Assert.True(rows[0].cash.activeSelf);
        Assert.False(rows[0].infamy.activeSelf);
    }

    [Fact]
    public void HpKeywordsAndKitPenaltiesStopAtTheirBounds()
    {
        Play.ToMap();
        // Every driver is damaged first, so "max" has something to restore whichever driver its
        // row picks.
        foreach (CharacterInstance c in Profile.characters.GetValues()) c.ApplyDamage(2);
        int cars = Profile.vehicles.Count;
        uint spent = Spent;

        var rows = OpenAndChoose(TestEvent((EventResultType.CAR_HP, "min"), (EventResultType.DRIVER_HP, "max"),
            (EventResultType.REPAIRKIT, "-99"), (EventResultType.CAR_OWNED, "1"), (EventResultType.DRIVER_XP, "-999"),
            (EventResultType.TIME, "-3"), (EventResultType.CAR, "1")));

        // The "min" and "max" keywords show as "TAKEN OUT" and "MAX HP" instead of numbers.
        Assert.Equal(new[] { "TAKEN OUT", "MAX HP", "Repairkits -99", "Car +1", "XP -999", "Turns -3" }, rows.Take(6).Select(r => r.label.text));
        // Despite the "Turns -3" row, the spent-action count is unchanged.
        Assert.Equal(spent, Spent);
        Assert.Contains(rows[6].carRenderer.driverOrCarInstance, Profile.vehicles.GetValues());
        Assert.Equal(0u, rows[0].carRenderer.driverOrCarInstance.RemainingHealth);
        var healed = rows[1].driverRenderer.driverOrCarInstance;
        Assert.Equal(healed.MaxHealth, healed.RemainingHealth);
        Assert.Equal(0u, Profile.ownedRepairKits);
        // CAR_OWNED and CAR each add a car, which makes two more vehicles.
        Assert.Equal(cars + 2, Profile.vehicles.Count);
        // XP -999 stops at 0.
        Assert.Equal(0u, ((CharacterInstance)rows[4].driverRenderer.driverOrCarInstance).Experience);
    }

    [Fact]
    public void TheEliteChoiceOffersEachFavouriteAndRollsItsTraitDice()
    {
        Play.ToMap();
        EventManager events = Play.Find<EventManager>(C + "Event");
        EventInstance ev = TestEvent((EventResultType.CASH, "1"));
        EventChoice normal = ev.eventEntry.choices[0];
        // Two extra plain choices make four in total, one more than the three places shown, so
        // which choices appear is drawn at random.
        for (int i = 0; i < 2; i++) ev.eventEntry.choices.Add(new EventChoice { text = "Other" + i, resultsWin = normal.resultsWin });
        CharacterInstance fav = Profile.characters[0];
        // At most two traits with a positive value are taken, so the dice check below also covers
        // padding up to three dice.
        List<string> traits = fav.GetCombinedTraits().GetKeys().Where(k => fav.GetCombinedTraits().GetValue(k) > 0).Take(2).ToList();
        EventChoice elite = new EventChoice { text = "Send a favourite", dc = 1, isEliteChoice = true, resultsWin = normal.resultsWin, bonusTraitsFrom = traits };
        ev.eventEntry.choices.Add(elite);

        // No favourite: never the elite choice.
        Random.InitState(7);
        // The seed fixes the draws across these ten renders.
        for (int i = 0; i < 10; i++)
        {
            // Render is called directly on the EventManager, and the choice list is read after a
            // short wait.
            events.Render(ev);
            Play.Run("wait 0.02");
            Assert.Equal(new[] { "1)", "2)", "3)" }, Children(C + "Event/Question/Choices").Select(c => TextOf(c, "Number")));
            Assert.DoesNotContain(Children(C + "Event/Question/Choices"), c => TextOf(c, "Text") == elite.text);
        }

        Profile.eliteCharacters[1] = fav;
        Profile.eliteCharacters[3] = Profile.characters[1];
        int shown = 0;
        // Rendering repeats, up to 20 times, until the elite choice appears.
        for (int i = 0; i < 20 && shown == 0; i++)
        {
            events.Render(ev);
            Play.Run("wait 0.02");
            shown = Children(C + "Event/Question/Choices").Count(c => TextOf(c, "Text") == elite.text);
        }
        Assert.Equal(1, shown);
        var choices = Children(C + "Event/Question/Choices");
        Assert.Equal(3, choices.Count);
        // The elite choice takes the last of the three places, as an EliteChoice clone.
        Assert.Equal("EliteChoice(Clone)", choices[2].name);
        var buttons = Children(PathOf(choices[2]) + "/Elites").ToList();
        // There is one button per favourite, in slot order: slot 1, then slot 3.
        Assert.Equal(new[] { fav, Profile.characters[1] }, buttons.Select(b => b.GetComponent<EquipmentRenderer>().driverOrCarInstance));

        Play.Run("click " + C + "Event/Question/Choices/2/Elites/0");

        Assert.True(Active(C + "Event/Answer"));
        // The dice show the favourite's values for the bonus traits, padded with "0" up to three.
        // With two traits valued 3 and 2, they read 3, 2, 0.
        var dice = traits.Select(t => fav.GetCombinedTraits().GetValue(t).ToString()).ToList();
        while (dice.Count < 3) dice.Add("0");
        Assert.Equal(dice, Children(C + "Event/Answer/BonusDice").Select(d => Wiring.Get<Text>(d.GetComponent<DiceController>(), "numberText").text));
    }

    [Fact]
    public void FishingShowsARandomResultWithItsEffectsApplied()
    {
        Play.ToMap();
        uint cash = Profile.cash;

        Play.Run("click " + C + "MapView/Fishing");

        Assert.True(Active(C + "Event/Fishing"));
        Assert.False(Active(C + "Event/Question"));
        // The shown fishing result is identified by both its title and its text among all fishing
        // results.
        EventResult result = Assets.Load().GameData.ALL_FISHING_EVENTS.First(r => r.title == Play.Text(C + "Event/Title")
            && r.description.Replace("<br>", "\n") == Play.Text(C + "Event/Fishing/Text"));
        var effects = result.rewardsAndPenalties.Where(r => r.type != EventResultType.LOYALTY).ToList();
        Assert.Equal(effects.Count, Children(C + "Event/Fishing/Rows").Count);
        int cashChange = effects.Where(e => e.type == EventResultType.CASH).Sum(e => int.Parse(e.value));
        // Cash changes are summed over the result's CASH effects and the total is floored at 0.
        // With 12 cash and a -20 effect, the balance ends at 0.
        Assert.Equal((uint)System.Math.Max(0, (int)cash + cashChange), Profile.cash);
    }

    [Fact]
    public void FolderButtonsAndBookmarksTurnToEachPageAndCloseOrQuit()
    {
        Play.ToMap();
        FolderPopupManager folder = Play.Find<FolderPopupManager>(C + "Folder");
        Assert.False(Play.Find(C + "Folder/Pages").activeSelf);

        Play.Run("click " + C + "HUD/Home");
        Assert.True(folder.isFolderOpened);
        Assert.True(Active(C + "Folder/Pages/Home"));
        var marks = Children(C + "Folder/Bookmarks");
        // The bookmarks are built as clones. The current page's marker has no Button, so it cannot
        // be clicked.
        Assert.Equal(new[] { "Current(Clone)", "Bookmark(Clone)", "Bookmark(Clone)", "Bookmark(Clone)", "Bookmark(Clone)", "Bookmark(Clone)", "Exit(Clone)" },
            marks.Select(m => m.name));
        Assert.Null(marks[0].GetComponent<Button>());

        string[] pages = { "Home", "Shop", "DriversManager", "DriverProfile", "CarProfile", "RaceManager" };
        for (int i = 1; i < pages.Length; i++)
        {
            Play.Run("click " + C + "Folder/Bookmarks/" + i);
            // Each bookmark click leaves exactly one page active, and the rebuilt bookmarks mark
            // index i as current.
            Assert.All(pages, p => Assert.Equal(p == pages[i], Play.Find(C + "Folder/Pages/" + p).activeSelf));
            Assert.Equal("Current(Clone)", Children(C + "Folder/Bookmarks")[i].name);
        }

        Play.Run("click " + C + "Folder/Close");
        Assert.False(folder.isFolderOpened);
        Assert.False(Play.Find(C + "Folder/Pages").activeSelf);

        Play.Run("click " + C + "HUD/Shop");
        Assert.True(Active(C + "Folder/Pages/Shop"));
        // Index 6 is the Exit clone, which requests quitting.
        Play.Run("click " + C + "Folder/Bookmarks/6");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void HomePageShowsCurrenciesKitsStorageAndTheWeeklyEvent()
    {
        Play.ToMap();
        Play.Run("click " + C + "HUD/Home");
        // The medkit count is set after the page is open, and the wait lets the page show it.
        Profile.ownedMedkits = 4;
        Play.Run("wait 0.02");
        string home = C + "Folder/Pages/Home/";

        Assert.Equal("12", Play.Text(home + "cashLabel"));
        Assert.Equal("23", Play.Text(home + "infamyLabel"));
        Assert.Equal("4 / 10", Play.Text(home + "medicalKitsValue"));
        Assert.Equal("15 / 15", Play.Text(home + "repairKitsValue"));
        Assert.Equal("10 / 20", Play.Text(home + "storageDrivers"));
        Assert.Equal("10 / 20", Play.Text(home + "storageCars"));
        Assert.Equal(Profile.calendarModel.GetWeeklyEventName(), Play.Text(home + "weeklyEventLabel"));
        Assert.Equal(Profile.calendarModel.GetWeeklyEventDescription(), Play.Text(home + "weeklyEventDescription"));
    }

    [Fact]
    public void FavouriteAndAbilityTooltipsShowOnHoverAndGoOnLeave()
    {
        Play.ToMap();
        CharacterInstance fav = Profile.characters[2];
        Profile.eliteCharacters[1] = fav;
        // The wait lets the favourites widget pick up the slot that was set directly in the model
        // before it is hovered.
        Play.Run("wait 0.02", "hover " + C + "Favourites/Fav1");

        EliteTooltip tip = Play.Find<EliteTooltip>(C + "Tooltips/0");
        Assert.Equal(fav.getName(), Wiring.Get<Text>(tip, "title").text);
        Assert.Equal("Hey boss! I'm honored to be one of your favorites!", Wiring.Get<Text>(tip, "bark").text);
        Play.Run("leave " + C + "Favourites/Fav1");
        Assert.Empty(Children(C + "Tooltips"));
        Play.Run("hover " + C + "Favourites/Fav0");
        // An empty favourite slot shows "Vacancy" as its tooltip title.
        Assert.Equal("Vacancy", Wiring.Get<Text>(Play.Find<EliteTooltip>(C + "Tooltips/0"), "title").text);
        Play.Run("leave " + C + "Favourites/Fav0");

        // The race manager shows icons only for traits the car boosts; when this crew has none, the
        // first icon of the driver profile's seat rows gets an ability the data holds.
        Play.Run("click " + PathOf(ActiveMarkers().First(m => m.type == MapMarkerType.RACE).transform));
        PageAbilityIcon icon = Play.Find(C + "Folder/Pages/RaceManager").GetComponentsInChildren<PageAbilityIcon>()
            .FirstOrDefault(i => i.traitKeyname != null);
        if (icon == null)
        {
            Play.Run("click " + C + "Folder/Bookmarks/3");
            icon = Play.Find(C + "Folder/Pages/DriverProfile").GetComponentsInChildren<PageAbilityIcon>().First();
            GameDataProvider data = Assets.Load().GameData;
            icon.Render(data.FilterTraitsByAbilities(data.ALL_TRAITS_SET).GetKeys()[0], 2, 1);
        }
        Play.Run("hover " + PathOf(icon.transform));

        var renderer = Play.Find<PageAbilityIconTooltipRenderer>(C + "Tooltips/0");
        TraitEntry trait = Assets.Load().GameData.GetTraitFrom(icon.traitKeyname);
        // The title joins "LVL: ", the icon's level and the trait's name.
        Assert.Equal("LVL: " + icon.traitLevel + " " + trait.name, Wiring.Get<Text>(renderer, "title").text);
        Assert.Equal(trait.description, Wiring.Get<Text>(renderer, "description").text);
        Play.Run("leave " + PathOf(icon.transform));
        Assert.Empty(Children(C + "Tooltips"));
    }

    [Fact]
    public void TheMapDragsWithinTheScreenAndChangesCursorAndButtonsPlaySounds()
    {
        Play.ToMap();
        Transform view = Play.Find(C + "MapView").transform;
        // The view starts centred: half the screen minus 1500 by 1000.
        Assert.Equal(new Vector3(Screen.width / 2 - 1500, Screen.height / 2 - 1000), view.position);

        Play.Run("drag " + C + "MapView 100 50");
        // A 100 by 50 drag moves the view by the same amount.
        Assert.Equal(new Vector3(Screen.width / 2 - 1400, Screen.height / 2 - 950), view.position);
        Play.Run("drag " + C + "MapView 9000 9000");
        // Position is clamped between zero and the screen size minus 3000 by 2000, so a 9000 drag
        // in either direction stops at an edge.
        Assert.Equal(Vector3.zero, view.position);
        Play.Run("drag " + C + "MapView -9000 -9000");
        Assert.Equal(new Vector3(Screen.width - 3000, Screen.height - 2000), view.position);
        // Centring on the Centre element restores the starting position.
        view.GetComponent<DraggableElement>().CenterToMapElement(Play.Find(C + "MapView/Centre"));
        Assert.Equal(new Vector3(Screen.width / 2 - 1500, Screen.height / 2 - 1000), view.position);

        CursorManager cursor = view.GetComponent<CursorManager>();
        Play.Run("hover " + C + "MapView");
        // The hover and normal cursor textures are read from the CursorManager's fields.
        Assert.Same(Wiring.Get<Texture2D>(cursor, "over"), Cursor.current);
        Play.Run("leave " + C + "MapView");
        Assert.Same(Wiring.Get<Texture2D>(cursor, "normal"), Cursor.current);

        AudioSource audio = Play.Find<AudioSource>(C + "HUD/Home");
        Play.Run("hover " + C + "HUD/Home", "click " + C + "HUD/Home");
        // Hovering and then clicking the button records "over" and "click", in that order, on the
        // AudioSource's played list.
        Assert.Equal(new[] { "over", "click" }, audio.played.Select(c => c.name));
    }
}
