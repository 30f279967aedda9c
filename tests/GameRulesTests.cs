/*
 * Tests of the game's data rules: how CSVTable splits text, the ordered serializable dictionary
 * and hash set, TraitSet sums and bounds, trait categories, the calendar week and vehicle damage.
 * GameRulesTests uses no engine state. EngineGameRulesTests belongs to the Engine collection and
 * resets the engine at the start of each test. It checks CurrencyPackage arithmetic applied to a
 * profile. It also builds an EventManager by hand, filling its private fields by reflection
 * through Set, and checks that RenderFishing applies kit and car-damage penalties to the profile.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Rules the scenes rest on: the table format, the serializable collections, trait and currency sums,
// and the mended calendar and damage rules.
public class GameRulesTests
{
    [Fact]
    public void CsvTableSplitsOnCrlfAndGivesNullOutsideTheTable()
    {
        // Three columns; the second data row, b|Beta, has only two fields.
        CSVTable table = new CSVTable("uid|name|type\r\na|Alpha|x\r\nb|Beta");
        Assert.Equal(2, table.Count);
        Assert.Equal("Alpha", table.getValueAt("name", 0));
        // getValueAt accepts either order of column name and row index.
        Assert.Equal("Beta", table.getValueAt(1, "name"));
        // A field that a short row lacks reads as null, not as an empty string.
        Assert.Null(table.getValueAt("type", 1));
        // An unknown column or a row index past the end gives null rather than throwing.
        Assert.Null(table.getValueAt("missing", 0));
        Assert.Null(table.getValueAt("uid", 2));
        Assert.Null(table.getRow(1)["type"]);
        Assert.Equal(2, table.getAllRows().Count);

        // Row b has no type field and is dropped; an unknown column then drops nothing, so the
        // count stays 1.
        table.RemoveEntriesWithNo("type");
        Assert.Equal(1, table.Count);
        table.RemoveEntriesWithNo("unknown");
        Assert.Equal(1, table.Count);

        // Parsing empty text keeps the earlier contents: row 0 still reads a.
        table.ParseData("");
        Assert.Equal("a", table.getValueAt("uid", 0));
    }

    [Fact]
    public void CsvTableKeepsLfTextAsOneHeaderAndATrailingCrlfAsARow()
    {
        // Without CRLF the whole text is one line, so it all becomes the header and the table has
        // no rows.
        Assert.Equal(0, new CSVTable("uid|name\na|Alpha").Count);
        // The trailing CRLF adds a row with one empty field: uid reads "" and name reads null.
        CSVTable trailing = new CSVTable("uid|name\r\na|Alpha\r\n");
        Assert.Equal(2, trailing.Count);
        Assert.Equal("", trailing.getValueAt("uid", 1));
        Assert.Null(trailing.getValueAt("name", 1));
        // A header with no rows gives null for row 0.
        Assert.Null(new CSVTable("uid").getValueAt("uid", 0));
    }

    [Fact]
    public void SerializableDictionaryKeepsKeysAndValuesPaired()
    {
        DictionaryStringInt dict = new DictionaryStringInt();
        dict.SetValue("a", 1);
        dict.SetValue("b", 2);
        dict.SetValue("c", 3);
        // Setting an existing key replaces its value in place, so a stays first, now with 10.
        dict.SetValue("a", 10);
        dict.RemoveValue("b");
        // Removing a key that is not there does nothing.
        dict.RemoveValue("zz");
        Assert.Equal(new List<string> { "a", "c" }, dict.GetKeys());
        Assert.Equal(3, dict.GetValue("c"));
        // A missing key gives the default 0 rather than throwing.
        Assert.Equal(0, dict.GetValue("b"));
        Assert.False(dict.HasEntry("b"));
        Assert.Equal("c", dict.GetFieldAsString(1));
        // The index-based accessors give null past the last entry.
        Assert.Null(dict.GetFieldAsString(2));
        Assert.Equal("10", dict.GetValueAsString(0));
        Assert.Null(dict.GetValueAsString(2));

        // GetValues hands out a copy, so changing it leaves the stored 10 as it was.
        dict.GetValues()[0] = 99;
        Assert.Equal(10, dict.GetValue("a"));

        // The clone is independent: its new key and changed value do not reach dict, which keeps 2
        // entries and a = 10.
        SerializableDictionary<string, int> clone = dict.Clone();
        clone.SetValue("d", 4);
        clone.SetValue("a", 5);
        Assert.Equal(2, dict.Count);
        Assert.Equal(10, dict.GetValue("a"));
    }

    [Fact]
    public void SerializableHashSetStaysUniqueThroughAddAndAddRange()
    {
        HashSetString set = new HashSetString();
        set.Add("a");
        set.Add("a");
        // Add and AddRange skip values already present and keep first-insertion order, giving a,
        // b, c, then d from the other set.
        set.AddRange(new List<string> { "b", "a", "c", "b" });
        HashSetString other = new HashSetString();
        other.Add("c");
        other.Add("d");
        set.AddRange(other);
        Assert.Equal(new List<string> { "a", "b", "c", "d" }, set.GetValues());
        Assert.Equal(2, set.IndexOf("c"));
        Assert.Null(set.GetValueAsString(4));

        // GetValues and ToList both return copies; clearing them leaves all 4 values in the set.
        set.GetValues().Clear();
        set.ToList().Clear();
        Assert.Equal(4, set.Count);
        // Remove reports whether the value was there.
        Assert.True(set.Remove("a"));
        Assert.False(set.Remove("a"));
        // After a is removed, b moves to position 0.
        Assert.Equal("b", set[0]);
    }

    static TraitSet Traits(params (string key, int value)[] entries)
    {
        TraitSet set = new TraitSet();
        foreach (var entry in entries) set.SetValue(entry.key, entry.value);
        return set;
    }

    [Fact]
    public void TraitSetSumsAddPerKeyAndRaiseOnlyPresentKeys()
    {
        TraitSet a = Traits(("A", 1), ("B", 1));
        // The sum covers the union of keys: A 1 + 2 = 3, B stays 1, C comes in as 4; a itself is
        // unchanged.
        TraitSet sum = a + Traits(("A", 2), ("C", 4));
        Assert.Equal(3, sum.GetValue("A"));
        Assert.Equal(1, sum.GetValue("B"));
        Assert.Equal(4, sum.GetValue("C"));
        Assert.Equal(1, a.GetValue("A"));
        // With a null operand the other set itself is returned, not a copy.
        Assert.Same(a, a + (TraitSet)null);
        Assert.Same(a, (TraitSet)null + a);

        // Adding a number raises each key already present and adds no new keys.
        TraitSet raised = Traits(("A", 2), ("B", 5)) + 1;
        Assert.Equal(3, raised.GetValue("A"));
        Assert.Equal(6, raised.GetValue("B"));
        Assert.Equal(2, raised.Count);
    }

    [Fact]
    public void TraitSetMinAndMaxCompareEveryKeyOfBothSets()
    {
        TraitSet a = Traits(("A", 3), ("B", -2));
        TraitSet b = Traits(("A", 5), ("C", 4));
        // Keys missing from one set count as 0: B gives max(−2, 0) = 0 and C gives min(0, 4) = 0,
        // so min still holds all 3 keys.
        TraitSet max = a.Max(b);
        TraitSet min = a.Min(b);
        Assert.Equal(5, max.GetValue("A"));
        Assert.Equal(0, max.GetValue("B"));
        Assert.Equal(4, max.GetValue("C"));
        Assert.Equal(3, min.GetValue("A"));
        Assert.Equal(-2, min.GetValue("B"));
        Assert.Equal(0, min.GetValue("C"));
        Assert.Equal(3, min.Count);
    }

    [Theory]
    [InlineData("core_ability_wheelie", VehicleSlot.WHEELS)]
    [InlineData("core_ability_nitro", VehicleSlot.SHOTGUN)]
    [InlineData("core_ability_aerodynamic", VehicleSlot.SUPPORT)]
    [InlineData("core_max_speed", VehicleSlot.NONE)]
    [InlineData("no_such_trait", VehicleSlot.NONE)]
    public void TraitCategoryFollowsTheAbility(string trait, VehicleSlot slot)
    {
        // Ability traits map to a vehicle slot; other traits and unknown names give NONE.
        Assert.Equal(slot, TraitSet.GetCategory(trait));
    }

    [Theory]
    [InlineData(1u, 6u, 1u)]
    [InlineData(6u, 1u, 1u)]
    [InlineData(7u, 7u, 2u)]
    [InlineData(13u, 1u, 2u)]
    [InlineData(14u, 7u, 3u)]
    public void DaysRemainingFallThroughTheWeek(uint day, uint remaining, uint week)
    {
        // The cases fit daysRemaining = 7 − day % 7 and week = day / 7 + 1: day 13 gives 7 − 6 = 1
        // and 13 / 7 + 1 = 2, while day 14 gives 7 and 3.
        CalendarModel calendar = new CalendarModel(day, 3);
        Assert.Equal(remaining, calendar.daysRemaining);
        Assert.Equal(week, calendar.week);
    }

    [Fact]
    public void DamageAddsUpToMaxHealthWithoutWrapping()
    {
        VehicleInstance car = new VehicleInstance();
        car.characterTraits.SetValue("core_health", 4);
        car.ApplyDamage(3);
        car.ApplyDamage(2);
        Assert.Equal(5u, car.GetDamage());
        // 3 + 2 = 5 damage with 4 left puts MaxHealth at 9 when core_health is 4.
        Assert.Equal(4u, car.RemainingHealth);
        // Adding uint.MaxValue to 5 would wrap around; instead, damage stops at MaxHealth, 9.
        car.ApplyDamage(uint.MaxValue);
        Assert.Equal(9u, car.GetDamage());
        Assert.Equal(0u, car.RemainingHealth);

        car.characterTraits.SetValue("core_health", -3);
        // With a negative core_health, MaxHealth is 5.
        Assert.Equal(5u, car.MaxHealth);
    }
}

// Rules that draw from the engine's Random or need objects: currency with items, event results
// applied by EventManager on a profile without a scene.
[Collection("Engine")]
public class EngineGameRulesTests
{
    [Fact]
    public void CurrencyPackagesCombineScaleAndClampOnTheProfile()
    {
        EngineHost.Reset();
        ItemInstance item = new ItemInstance(new ItemCore { variations = new List<string> { "v" } });
        CurrencyPackage a = new CurrencyPackage { cash = 5, infamy = 2 };
        a.items.Add(item);
        CurrencyPackage b = new CurrencyPackage { cash = -3, infamy = 1 };
        // A null operand returns the other package itself.
        Assert.Same(a, a + null);
        Assert.Same(b, null + b);

        // (5 − 3) × 3 = 6 cash and (2 + 1) × 3 = 9 infamy; the item is kept once, not tripled.
        CurrencyPackage tripled = (a + b) * 3;
        Assert.Equal(6, tripled.cash);
        Assert.Equal(9, tripled.infamy);
        Assert.Single(tripled.items);

        PlayerProfileModel profile = new PlayerProfileModel(0);
        // The −20 cash stops at 0, so adding a then gives 5.
        profile.AddCurrency(new CurrencyPackage { cash = -20, infamy = 4 });
        profile.AddCurrency(a);
        Assert.Equal(5u, profile.cash);
        // The expected value means a new profile starts with 23 infamy, to which 4 and then 2 are
        // added.
        Assert.Equal(23u + 4 + 2, profile.infamy);
        Assert.Equal(1, profile.items.Count);
    }

    /// <summary>
    /// Walks up the base types because GetField with NonPublic does not return private fields
    /// declared on a base class; throws ArgumentException with the field name if no type declares
    /// it.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) { info.SetValue(target, value); return; }
        }
        throw new System.ArgumentException(field);
    }

    /// <summary>
    /// The renderer sits on a child of the given prefab, so it belongs to the prefab.
    /// </summary>
    static EquipmentRenderer ChildRenderer(GameObject parent)
    {
        GameObject child = new GameObject("renderer");
        child.transform.SetParent(parent.transform);
        return child.AddComponent<EquipmentRenderer>();
    }

    [Fact]
    public void KitPenaltiesStopAtZeroAndCarDamageAdds()
    {
        EngineHost.Reset();
        PlayerProfileModel profile = new PlayerProfileModel(0);
        profile.ownedMedkits = 3;
        profile.ownedRepairKits = 2;
        VehicleInstance car = new VehicleInstance();
        car.characterTraits.SetValue("core_health", 6);
        car.ApplyDamage(3);
        profile.vehicles.Add(car);

        GameManager gameManager = new GameObject("gm").AddComponent<GameManager>();
        // The profile is placed in the manager's saved list under slot 0.
        Set(gameManager, "savedProfiles", new List<PlayerProfileModel> { profile });
        Set(gameManager, "profileSlotId", 0);

        GameObject mapObject = new GameObject("map");
        mapObject.SetActive(false);
        MapManager mapManager = mapObject.AddComponent<MapManager>();

        GameObject rowPrefab = EngineHost.CreatePrefab("row");
        EventRewardOrPenaltyController row = rowPrefab.AddComponent<EventRewardOrPenaltyController>();
        GameObject labelObject = new GameObject("label");
        labelObject.transform.SetParent(rowPrefab.transform);
        row.label = labelObject.AddComponent<Text>();
        row.driverRenderer = ChildRenderer(rowPrefab);
        row.carRenderer = ChildRenderer(rowPrefab);

        GameObject eventObject = new GameObject("event");
        eventObject.SetActive(false);
        EventManager eventManager = eventObject.AddComponent<EventManager>();
        Set(eventManager, "mapManager", mapManager);
        Set(eventManager, "rewardOrPenaltyControllerPrefab", row);
        Set(eventManager, "title", new GameObject("title").AddComponent<Text>());
        Set(eventManager, "fishingDescription", new GameObject("description").AddComponent<Text>());
        Set(eventManager, "fishingRewardsContainer", new GameObject("rows"));
        Set(eventManager, "fishing", new GameObject("fishing"));

        EventResult result = new EventResult { title = "Bad luck", description = "Lost" };
        result.rewardsAndPenalties.Add(new EventRewardOrPenalty { type = EventResultType.MEDKIT, value = "-5" });
        result.rewardsAndPenalties.Add(new EventRewardOrPenalty { type = EventResultType.REPAIRKIT, value = "-20" });
        result.rewardsAndPenalties.Add(new EventRewardOrPenalty { type = EventResultType.CAR_HP, value = "-2" });
        // Applying the result should clamp both kit counts at zero (3 − 5 and 2 − 20) and add the
        // −2 car HP as 2 more damage, 3 + 2 = 5.
        eventManager.RenderFishing(result);

        Assert.Equal(0u, profile.ownedMedkits);
        Assert.Equal(0u, profile.ownedRepairKits);
        Assert.Equal(5u, car.GetDamage());
    }
}
