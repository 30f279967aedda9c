/*
 * Tests that import the shipped data tables into a GameDataProvider, then check the filled lists,
 * the parsing rules of the events table, the random builders and the save-and-reload cycle of
 * GameManager. Before each test the engine is reset and Application.persistentDataPath is pointed
 * at a fresh temporary folder, which Dispose deletes afterwards. Rows reads the same tables
 * straight from disk, so expected counts do not come from the importer under test.
 * FolderWithEvents copies the shipped tables and swaps in a hand-written events table, so the
 * importer's event rules can be tested in isolation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs test classes of one collection one after another, so this class and
/// EngineGameRulesTests never share the static engine state (Random,
/// Application.persistentDataPath) at the same time.
/// </summary>
[Collection("Engine")]
public class GameDataTests : IDisposable
{
    /// <summary>
    /// The shipped tables are read from a data folder in the test assembly's output directory.
    /// </summary>
    static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder name.
    /// </summary>
    readonly string tempFolder = Path.Combine(Path.GetTempPath(), "gamedata-" + Guid.NewGuid().ToString("N"));

    public GameDataTests()
    {
        EngineHost.Reset();
        Directory.CreateDirectory(tempFolder);
        // Set after the reset, so the Saves.save written by GameManager.Load lands in this test's
        // folder, as the load test checks.
        Application.persistentDataPath = tempFolder;
    }

    public void Dispose()
    {
        // The recursive delete also removes saves and any copied data folder.
        Directory.Delete(tempFolder, true);
    }

    /// <summary>
    /// With no folder given, the shipped tables are imported.
    /// </summary>
    static GameDataProvider Import(string folder = null)
    {
        GameDataProvider provider = ScriptableObject.CreateInstance<GameDataProvider>();
        GameDataImporter.Import(provider, folder ?? DataFolder);
        return provider;
    }

    // The rows of a shipped table, each as column -> field.
    static List<Dictionary<string, string>> Rows(string table)
    {
        // Lines are split only on CRLF, as CSVTable does; Zip stops at the shorter sequence, so a
        // line with fewer fields than the header gives a row without the last columns, and looking
        // those up throws.
        string[] lines = File.ReadAllText(Path.Combine(DataFolder, table + ".txt")).Split("\r\n");
        string[] header = lines[0].Split('|');
        // ToDictionary throws if the header repeats a column name.
        return lines.Skip(1).Select(line => header.Zip(line.Split('|')).ToDictionary(p => p.First, p => p.Second)).ToList();
    }

    // A copy of the shipped tables with the events table replaced.
    string FolderWithEvents(params string[] eventRows)
    {
        // Kept inside tempFolder so Dispose removes it too.
        string folder = Path.Combine(tempFolder, "data");
        Directory.CreateDirectory(folder);
        // File.Copy does not overwrite, so this helper can be called only once per test; a second
        // call finds the files already there and throws.
        foreach (string file in Directory.GetFiles(DataFolder)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        // Thirteen columns; each row passed in must give its fields in this order, with up to
        // three effect type/value pairs.
        string header = "element|uid|id|title|description|chance|traits|effect_0_type|effect_0_value|effect_1_type|effect_1_value|effect_2_type|effect_2_value";
        // Joined with CRLF and with no trailing line break, so no empty last row is read.
        File.WriteAllText(Path.Combine(folder, "events.txt"), string.Join("\r\n", new[] { header }.Concat(eventRows)));
        return folder;
    }

    [Fact]
    public void Import_FillsEveryListWithTheShippedRows()
    {
        GameDataProvider provider = Import();

        var traits = Rows("traits");
        Assert.Equal(traits.Select(r => r["uid"]), provider.ALL_TRAITS_ENTRIES.Select(t => t.uid));
        Assert.Equal(traits.Count, provider.ALL_TRAITS_SET.Count);
        Assert.Equal(Rows("items").Select(r => r["uid"]), provider.ALL_ITEM_CORES.Select(c => c.uid));
        var names = Rows("names");
        // A names row can fill only some of the three name columns, so each list is expected to
        // hold only the non-empty fields of its column.
        Assert.Equal(names.Count(r => r["first_name"] != ""), provider.ALL_NAMES_FIRST.Count);
        Assert.Equal(names.Count(r => r["last_name"] != ""), provider.ALL_NAMES_LAST.Count);
        Assert.Equal(names.Count(r => r["nick_name"] != ""), provider.ALL_NAMES_NICK.Count);
        var events = Rows("events");
        Assert.Equal(events.Count(r => r["element"] == "event"), provider.ALL_EVENT_ENTRIES.Count);
        Assert.Equal(events.Count(r => r["element"] == "fishing"), provider.ALL_FISHING_EVENTS.Count);
        var choices = provider.ALL_EVENT_ENTRIES.SelectMany(e => e.choices.GetValues()).ToList();
        // Both choice and elite rows become EventChoice objects under their event.
        Assert.Equal(events.Count(r => r["element"] == "choice" || r["element"] == "elite"), choices.Count);
        // Every answer_ row is expected to end up as one win or lose result of some choice.
        Assert.Equal(events.Count(r => r["element"].StartsWith("answer_")), choices.Sum(c => c.resultsWin.Count + c.resultsLose.Count));
        Assert.Contains(choices, c => c.isEliteChoice && c.bonusTraitsFrom.Count > 1);
        // Track names are compared after sorting, so their order is not tested.
        Assert.Equal(Rows("tracks").Select(r => r["uid"]).OrderBy(s => s), provider.ALL_RACE_TRACK_NAMES.OrderBy(s => s));
        Assert.Equal(Rows("tracks").Count, provider.ALL_RACE_TRACK_DESCRIPTIONS.Count);
        Assert.Equal(Rows("barks").Count, provider.ALL_CHARACTER_BARKS.Count);
        // Each bark type must have at least one entry for the HOBO unit type.
        foreach (BARK_TYPE type in Enum.GetValues<BARK_TYPE>())
            Assert.NotNull(new DriverBarkManager(provider.ALL_CHARACTER_BARKS.ToList()).GetEntry(type, UnitType.HOBO));

        // Every item and ability finds its placeholder sprite, and only these keys are there.
        var keys = new HashSet<string>();
        // The expected sprite keys: one per core, variation and gender, plus the uid of each trait
        // whose category is not NONE, plus one fixed key.
        foreach (ItemCore core in provider.ALL_ITEM_CORES)
            foreach (string variation in core.variations)
                foreach (Gender gender in Enum.GetValues<Gender>()) keys.Add(core.GetKeyName(gender, variation));
        foreach (TraitEntry trait in provider.ALL_TRAITS_ENTRIES.Where(t => TraitSet.GetCategory(t.uid) != VehicleSlot.NONE)) keys.Add(trait.uid);
        keys.Add("core_cooldown_refresh");
        // Comparing the sorted lists checks both ways: no expected key is missing and the provider
        // holds no extra key.
        Assert.Equal(keys.OrderBy(k => k), provider.ALL_SPRITES.GetKeys().OrderBy(k => k));
        Assert.All(keys, k => Assert.NotNull(provider.GetSprite(k)));
    }

    [Fact]
    public void Events_ChildRowsBeforeTheirParents_StillLoad()
    {
        // Rows come in reverse order (answers, then choice, then event), all under uid late; the
        // answers and the choice share id 2, and the import must still link them.
        GameDataProvider provider = Import(FolderWithEvents(
            "answer_lose|late|2||Lost.|0||cash|-1||||",
            "answer_win|late|2||Won.|0||cash|3|item|hat||",
            "choice|late|2|Pick me||0|||||||",
            "event|late|0|Late Event|Its rows come last.|5|||||||"));

        EventEntry entry = Assert.Single(provider.ALL_EVENT_ENTRIES);
        Assert.Equal("Late Event", entry.title);
        EventChoice choice = Assert.Single(entry.choices.GetValues());
        Assert.Equal(2, choice.id);
        EventResult win = Assert.Single(choice.resultsWin);
        // The two effect pairs of the answer_win row (cash 3, item hat) become two rewards, in
        // column order.
        Assert.Equal(new[] { EventResultType.CASH, EventResultType.ITEM }, win.rewardsAndPenalties.Select(r => r.type));
        // The value stays a string; it is not parsed here.
        Assert.Equal("3", win.rewardsAndPenalties[0].value);
        Assert.Equal("Lost.", Assert.Single(choice.resultsLose).description);
    }

    [Theory]
    [InlineData("party|x|0|Party||0|||||||", "Unknown table element")]
    [InlineData("fishing||1|Fish|A fish.|0||teleport|1||||", "Invalid event type")]
    public void Events_UnknownElementOrEffectType_StopTheLoad(string row, string message)
    {
        // A valid event comes first, so any failure comes from the added row.
        string folder = FolderWithEvents("event|ok|0|Fine|Fine.|5|||||||", row);
        // ThrowsAny accepts any exception type; only the message text is checked.
        Exception error = Assert.ThrowsAny<Exception>(() => Import(folder));
        Assert.Contains(message, error.Message);
    }

    [Fact]
    public void RandomBuilders_KeepTheirRulesOnTheShippedData()
    {
        GameDataProvider provider = Import();
        // A fixed seed makes the forty rounds repeat the same draws on every run.
        UnityEngine.Random.InitState(7);
        for (int i = 0; i < 40; i++)
        {
            CharacterInstance driver = provider.GetRandomCharacter(0.5f);
            // The trait levels of a random driver always add up to 10.
            Assert.Equal(10, driver.characterTraits.GetValues().Sum());
            // With 0.5 the driver loses half its health, rounded down: for a MaxHealth of 7, 7 / 2
            // = 3 in integer division, leaving 4.
            Assert.Equal(driver.MaxHealth - driver.MaxHealth / 2, driver.RemainingHealth);
            Assert.NotNull(driver.GetItemFromSlot(EquipmentSlot.BODY));
            // The birth name is two words, a first and a last name.
            Assert.Equal(2, driver.getBirthName().Split(' ').Length);

            VehicleInstance car = provider.GetRandomVehicle(0.5f);
            Assert.Equal(ItemType.FRAME, car.GetItemFromSlot(EquipmentSlot.FRAME).core.slot);
            Assert.Equal(ItemType.TIRE, car.GetItemFromSlot(EquipmentSlot.TIRE_BACK).core.slot);
            Assert.Equal(ItemType.TIRE, car.GetItemFromSlot(EquipmentSlot.TIRE_FRONT).core.slot);

            ItemInstance item = provider.GetRandomItemInstance();
            int levels = item.traits.GetValues().Sum();
            // The summed trait levels of a random item stay within the core's level range.
            Assert.InRange(levels, item.core.minLevel, item.core.maxLevel);
            Assert.False(item.core.isBoss);

            Assert.NotNull(provider.GetRandomEvent().eventEntry);
            Assert.NotNull(provider.GetRandomFishingEvent());
            Assert.NotEqual("", provider.GetRandomRace().title);
        }
        // These three frames may have only the red and yellow variations.
        foreach (string frame in new[] { "van", "rickshaw", "shoppingCart" })
            Assert.Subset(provider.GetItemCoreById(frame).variations.ToHashSet(), new HashSet<string> { "red", "yellow" });
    }

    [Fact]
    public void Load_BuildsAndSavesTheSampleOnce_ThenReadsTheSave()
    {
        GameManager manager = new GameManager { gameDataProvider = Import() };
        manager.Load();

        // With no save present, the first Load builds the sample and writes Saves.save.
        Assert.True(File.Exists(Path.Combine(tempFolder, "Saves.save")));
        // Three profile slots; only slot 0 is filled.
        Assert.Equal(3, manager.GetAllProfiles().Count);
        Assert.Null(manager.GetAllProfiles()[1]);
        Assert.Null(manager.GetAllProfiles()[2]);
        PlayerProfileModel profile = manager.SelectProfile(0);
        Assert.Equal(0, profile.saveSlot);
        Assert.Equal(new[] { 100, 10, 10, 3, 3, 5, 3 }, new[] { profile.items.Count, profile.characters.Count, profile.vehicles.Count,
            profile.shopCharacters.Count, profile.shopVehicles.Count, profile.events.Count, profile.races.Count });
        // Kit counts are unsigned.
        Assert.Equal(10u, profile.ownedMedkits);
        Assert.Equal(15u, profile.ownedRepairKits);

        profile.cash = 777;
        string firstDriver = profile.characters[0].getName();
        manager.Save();

        // A new manager with a fresh import; the cash and driver name changed before Save survive,
        // so this Load reads the file instead of building a new sample.
        GameManager restarted = new GameManager { gameDataProvider = Import() };
        restarted.Load();
        PlayerProfileModel loaded = restarted.SelectProfile(0);
        Assert.Equal(777u, loaded.cash);
        Assert.Equal(firstDriver, loaded.characters[0].getName());
        Assert.Equal(100, loaded.items.Count);
        Assert.Null(restarted.GetAllProfiles()[1]);
    }
}
