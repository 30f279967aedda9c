/*
 * Holds the game's data tables as a Unity ScriptableObject asset and builds random content from
 * them. Each Populate method clears its lists and refills them from the rows of a CSVTable, and
 * two of them also add sprite names to a set the caller supplies. The generator methods then read
 * those lists: races, vehicles, characters and items draw item cores and trait levels. Every trait
 * pick starts from ALL_TRAITS_SET and narrows it through the FilterTraitsBy overloads, each of
 * which returns a new set. Events, names, item cores and traits must be populated before the
 * generators that read them are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// CreateAssetMenu adds a "Game Data Provider" entry to the editor's create menu, so this data
/// lives in an asset whose public instance fields Unity serializes; the static fields below are
/// shared by every instance and are not serialized.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "Data", menuName = "Game Data Provider", order = 1)]
public class GameDataProvider : ScriptableObject
{

    /// <summary>
    /// Highest trait level an item roll can reach in GetRandomItemInstance, and the level at which
    /// GetMaxSpeedFromLevel stops growing. These constants are public static and not readonly, so
    /// any code can change them at run time for every instance.
    /// </summary>
    public static int TRAIT_LEVEL_MAX = 6;
    /// <summary>
    /// Buy and sell values come in pairs for characters and vehicles, and each buy value is twice
    /// its sell value.
    /// </summary>
    public static uint BUY_PRICE_PER_CHARACTER_LEVEL = 10;
    public static uint SELL_PRICE_PER_CHARACTER_LEVEL = 5;
    public static uint BUY_PRICE_PER_VEHICLE_LEVEL = 10;
    public static uint SELL_PRICE_PER_VEHICLE_LEVEL = 5;

    public static uint BASE_HP_CHARACTER = 5;
    public static uint BASE_HP_VEHICLE = 5;
    
    public static uint HEAL_COST = 1;
    public static uint REPAIR_COST = 5;
    public static uint DEFAULT_NR_OF_RACES = 3;
    public static uint DEFAULT_NR_OF_EVENTS = 5;

    public static uint DEFAULT_NR_OF_SHOP_DRIVERS = 3;
    public static uint DEFAULT_NR_OF_SHOP_VEHICLES = 3;

    public static uint ACTIONS_PER_RACE = 2;
    

    /// <summary>
    /// Sprite lookup table read by GetSprite; the sprite names gathered by PopulateTraits and
    /// PopulateItemCores go into the caller's set, not into this dictionary.
    /// </summary>
    public DictionaryStringSprite ALL_SPRITES = new DictionaryStringSprite();

    public List<CharacterBarkEntry> ALL_CHARACTER_BARKS = new List<CharacterBarkEntry>();
    public List<ItemCore> ALL_ITEM_CORES = new List<ItemCore>();
    /// <summary>
    /// Names and descriptions are kept in separate lists, and GetRandomRace shuffles and picks from
    /// each one on its own, so a title is not tied to the description from its row.
    /// </summary>
    public List<string> ALL_RACE_TRACK_NAMES = new List<string>();
    public List<string> ALL_RACE_TRACK_DESCRIPTIONS = new List<string>();
    /// <summary>
    /// Event entries built by PopulateEvents; choice and answer rows attach to these through the
    /// entry's uid, so an entry must exist here before its choices can be added.
    /// </summary>
    public List<EventEntry> ALL_EVENT_ENTRIES = new List<EventEntry>();
    /// <summary>
    /// Fishing outcomes, each with up to three rewards or penalties, drawn by
    /// GetRandomFishingEvent.
    /// </summary>
    public List<EventResult> ALL_FISHING_EVENTS = new List<EventResult>();

    /// <summary>
    /// Name pools filled by PopulateNames; only first names carry the row's gender, while last
    /// names and nicknames accept every Gender.
    /// </summary>
    public List<NameEntry> ALL_NAMES_FIRST = new List<NameEntry>();
    public List<NameEntry> ALL_NAMES_LAST = new List<NameEntry>();
    public List<NameEntry> ALL_NAMES_NICK = new List<NameEntry>();

    /// <summary>
    /// Full trait records, searched by uid in GetTraitFrom; the FilterTraitsBy overloads that read
    /// trait properties need an entry here for each uid in the source set.
    /// </summary>
    public List<TraitEntry> ALL_TRAITS_ENTRIES = new List<TraitEntry>();
    /// <summary>
    /// Every known trait uid at level 1. Generators use it as the starting pool and filter it into
    /// a new set before removing anything, so this shared set keeps its contents.
    /// </summary>
    public TraitSet ALL_TRAITS_SET = new TraitSet();
    /// <summary>
    /// Trait uids in the order PopulateTraits enumerated the rows.
    /// </summary>
    public string[] ALL_TRAITS_UIDS = new string[0];


    /// <summary>
    /// Max speed grows by 25 per level from a base of 25 and is capped at TRAIT_LEVEL_MAX through
    /// UnityExtension.Min. Level 2 gives 25 + 50 = 75, and level 9 counts as 6, giving 175.
    /// </summary>
    public static int GetMaxSpeedFromLevel(int level) 
    {
        return 25 + 25 * UnityExtension.Min(level, TRAIT_LEVEL_MAX);
    }

    /// <summary>
    /// Linear with no cap: level 0 gives 5 and level 4 gives 17.
    /// </summary>
    public static int GetAccelerationRate(int level)
    {
        return 5 + 3 * level;
    }

    /// <summary>
    /// Five per level with no cap, so level 3 gives 15 and a negative level gives a negative value.
    /// </summary>
    public static int GetCooldownReduction(int level)
    {
        return 5 * level;
    }

    /// <summary>
    /// Reads one effect from a row using the named type and value columns. An empty type cell means
    /// that effect slot is unused and yields null, so callers skip it. A type text that matches no
    /// EventResultType description, giving NONE, throws and stops the whole parse. The value is
    /// kept as raw text.
    /// </summary>
    private EventRewardOrPenalty GetResultFromLine(Dictionary<string, string> pair, string typeAsString, string valueAsString)
    {
        string stringType = UnityExtension.ExtractString(pair, typeAsString);
        string stringValue = UnityExtension.ExtractString(pair, valueAsString);
        if (string.IsNullOrEmpty(stringType))
        {
            return null;
        }

        EventResultType type = GenericHelper.MatchDescription<EventResultType>(stringType);
        if (type == EventResultType.NONE)
        {
            throw new Exception("Invalid event type: [" + stringType + "]");
        }

        EventRewardOrPenalty rewardOrPenalty = new EventRewardOrPenalty();
        rewardOrPenalty.type = type;
        rewardOrPenalty.value = stringValue;

        return rewardOrPenalty;
    }

    /// <summary>
    /// Parses the events table in repeated passes. A choice row needs its event entry and an answer
    /// row needs its choice, and the set from getAllRows has no guaranteed order. Each pass
    /// therefore handles one row that can be resolved now and removes it. The loop ends once every
    /// row has been consumed.
    /// </summary>
    internal void PopulateEvents(CSVTable rawData)
    {
        // Both lists are cleared first, so a repeated parse replaces the data instead of appending
        // to it.
        ALL_EVENT_ENTRIES.Clear();
        ALL_FISHING_EVENTS.Clear();

        HashSet<Dictionary<string, string>> rows = rawData.getAllRows();
        Debug.Log("Start parsing events. " + rows.Count);

        InfiniteLoopDebugger.Reset();
        while (rows.Count > 0)
        {
            InfiniteLoopDebugger.Tick();
            PopulateEventsWithRemainder(rows);
        }
        Debug.Log("Finished parsing events.");
    }

    /// <summary>
    /// Adds one name from the uid column and one description from the description column for each
    /// row; clearing first makes a re-run replace both lists.
    /// </summary>
    internal void PopulateRaceTracks(CSVTable rawData)
    {
        ALL_RACE_TRACK_NAMES.Clear();
        ALL_RACE_TRACK_DESCRIPTIONS.Clear();
        HashSet<Dictionary<string, string>> rows = rawData.getAllRows();
        foreach (var pair in rows)
        {
            ALL_RACE_TRACK_NAMES.Add(UnityExtension.ExtractString(pair, "uid"));
            ALL_RACE_TRACK_DESCRIPTIONS.Add(UnityExtension.ExtractString(pair, "description"));
        }
        Debug.Log("Finished parsing race tracks.");
    }

    /// <summary>
    /// Handles at most one row per call and then returns. It walks a copy of the set, so removing
    /// the handled row from pairs during the loop is allowed. A row whose parent is missing is
    /// skipped with continue, which moves on to the next row instead of leaving the switch, and the
    /// row stays in the set for a later pass. Example: with rows in the order answer, choice,
    /// event, the first call consumes the event, the second the choice and the third the answer.
    /// </summary>
    internal void PopulateEventsWithRemainder(HashSet<Dictionary<string, string>> pairs)
    {
        foreach (var pair in pairs.ToList())
        {
            string element = UnityExtension.ExtractString(pair, "element");
            string uid = UnityExtension.ExtractString(pair, "uid");
            string title = UnityExtension.ExtractString(pair, "title");
            string description = UnityExtension.ExtractString(pair, "description");
            int id = UnityExtension.ExtractInt(pair, "id");
            
            // Looked up for every row, though only choice and answer rows use it; it is null until
            // an event row with this uid has been consumed.
            EventEntry eventEntry = GetEventEntryBy(uid);
            
            switch (element)
            {
                // A fishing row stands alone, so it is consumed the first time it is seen; each of
                // its three effect column pairs is added only when its type cell is filled.
                case ("fishing"):
                    EventResult entry = new EventResult();
                    entry.description = description;
                    entry.title = title;
                    entry.id = id;
                    var reward0 = GetResultFromLine(pair, "effect_0_type", "effect_0_value");
                    var reward1 = GetResultFromLine(pair, "effect_1_type", "effect_1_value");
                    var reward2 = GetResultFromLine(pair, "effect_2_type", "effect_2_value");
                    if (reward0 != null)
                    {
                        entry.rewardsAndPenalties.Add(reward0);
                    }
                    if (reward1 != null)
                    {
                        entry.rewardsAndPenalties.Add(reward1);
                    }
                    if (reward2 != null)
                    {
                        entry.rewardsAndPenalties.Add(reward2);
                    }
                    ALL_FISHING_EVENTS.Add(entry);
                    pairs.Remove(pair);                    
                    return;

                // Elite and choice rows attach to the event with the same uid; the row's id is
                // stored on the choice, and answer rows use it later to find that choice.
                case ("elite"):
                case ("choice"):
                    if (eventEntry == null) continue;

                    var newChoice = new EventChoice();
                    newChoice.text = title;
                    newChoice.id = id;
                    if (element == "elite")
                    {
                        newChoice.isEliteChoice = true;
                        // Elite choices also take a comma-separated trait list; an empty traits
                        // cell splits into a single empty string.
                        newChoice.bonusTraitsFrom.AddRange(UnityExtension.ExtractString(pair, "traits").Split(","));
                    }
                    eventEntry.choices.Add(newChoice);
                    pairs.Remove(pair);
                    return;

                // An answer row needs both its event and a choice with the same id under that
                // event, and it is skipped until both exist. Win rows go to resultsWin and lose
                // rows go to resultsLose.
                case ("answer_win"):
                case ("answer_lose"):
                    if (eventEntry == null) continue;

                    EventChoice answerChoice = null;
                    if (eventEntry != null)
                    {
                        // Find returns the first choice with this id that GetValues yields, so if
                        // two choices in one event share an id, answers attach to that first one.
                        answerChoice = eventEntry.choices.GetValues().Find(choice => choice.id == id);
                        if (answerChoice != null)
                        {
                            EventResult answerResult = new EventResult();
                            answerResult.description = description;
                            answerResult.id = id;
                            var answerReward0 = GetResultFromLine(pair, "effect_0_type", "effect_0_value");
                            var answerReward1 = GetResultFromLine(pair, "effect_1_type", "effect_1_value");
                            var answerReward2 = GetResultFromLine(pair, "effect_2_type", "effect_2_value");
                            if (answerReward0 != null)
                            {
                                answerResult.rewardsAndPenalties.Add(answerReward0);
                            }
                            if (answerReward1 != null)
                            {
                                answerResult.rewardsAndPenalties.Add(answerReward1);
                            }
                            if (answerReward2 != null)
                            {
                                answerResult.rewardsAndPenalties.Add(answerReward2);
                            }

                            if (element == "answer_win")
                            {
                                answerChoice.resultsWin.Add(answerResult);
                            }
                            else
                            {
                                answerChoice.resultsLose.Add(answerResult);
                            }
                            pairs.Remove(pair);
                            return;
                        }
                    }
                    continue;

                // Event rows are consumed right away, and chance is read as an int from the chance
                // column.
                case ("event"):
                    int eventChance = UnityExtension.ExtractInt(pair, "chance");
                    var newEvent = new EventEntry();
                    newEvent.uid = uid;
                    newEvent.title = title;
                    newEvent.description = description;
                    newEvent.chance = eventChance;
                    
                    ALL_EVENT_ENTRIES.Add(newEvent);
                    pairs.Remove(pair);
                    return;
                // Any other element text stops the parse with an exception that names the element.
                default:
                    throw new Exception("Unknown table element: " + element);
            }
        }
    }

    /// <summary>
    /// Builds one TraitEntry per row and registers its uid in ALL_TRAITS_SET at level 1 and in
    /// ALL_TRAITS_UIDS. Sprite names go to spriteCollector: the core trait's description when the
    /// uid matches a CoreTrait and has a VehicleSlot category, plus the cooldown-refresh core's
    /// description. That second name is added on every row but stored once, because the collector
    /// is a set.
    /// </summary>
    internal void PopulateTraits(CSVTable rawData, HashSet<string> spriteCollector)
    {
        ALL_TRAITS_SET.Clear();
        ALL_TRAITS_ENTRIES.Clear();
        HashSet<Dictionary<string, string>> rows = rawData.getAllRows();

        List<string> uids = new List<string>();
        foreach (var pair in rows)
        {
            TraitEntry entry = new TraitEntry();
            entry.uid = UnityExtension.ExtractString(pair, "uid");
            entry.name = UnityExtension.ExtractString(pair, "name");
            entry.description = UnityExtension.ExtractString(pair, "description");
            // An empty conflicts cell splits into one empty string, which matches no real uid in
            // the conflict filter.
            entry.conflictsWith = UnityExtension.ExtractString(pair, "conflicts").Split(",");
            // Any non-empty text counts as upgradeable; the character overload of GetTraitsFor
            // picks only upgradeable traits.
            entry.isUpgradeable = UnityExtension.ExtractString(pair, "upgradeable").Length > 0;
            entry.displaySort = UnityExtension.ExtractInt(pair, "displaySort");
            // A trait is core when its uid starts with the text core; FilterTraitsBy(source, bool)
            // uses this flag to separate core traits from regular ones.
            entry.isCore = entry.uid.IndexOf("core") == 0;

            
            CoreTrait core;
            bool isCore = GenericHelper.MatchDescription(entry.uid, out core);
            if (isCore && TraitSet.GetCategory(entry.uid) != VehicleSlot.NONE)
            {
               spriteCollector.Add(core.GetDescription());
            }
            spriteCollector.Add(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription());
            
            
            // The type column holds either any, meaning every UnitType, or a comma-separated list
            // of UnitType descriptions.
            string text = UnityExtension.ExtractString(pair, "type");
            if (text == "any")
            {
                entry.unitTypes = GenericHelper.GetAllEnumValues<UnitType>();
            }
            else
            {
                var split = text.Split(",");
                List<UnitType> unitTypes = new List<UnitType>();
                foreach (var splitType in split)
                {
                    unitTypes.Add(GenericHelper.MatchDescription<UnitType>(splitType));
                }
                entry.unitTypes = unitTypes.ToArray();
            }

            // Spawn tokens are comma-separated and add up. Any and all set all four flags, and
            // unknown tokens set nothing, so a trait with an empty spawn cell never passes the
            // spawn test in FilterTraitsBy.
            var spawnables = UnityExtension.ExtractString(pair, "spawn").Split(",");
            foreach (var spawnChoice in spawnables)
            {
                switch (spawnChoice)
                {
                    case ("any"):
                    case ("all"):
                        entry.canSpawnOnCharacter = true;
                        entry.canSpawnOnSwag = true;
                        entry.canSpawnOnVehicle = true;
                        entry.canSpawnOnPart = true;
                        break;

                    case ("char"):
                    case ("driver"):
                        entry.canSpawnOnCharacter = true;
                        break;

                    case ("swag"):
                        entry.canSpawnOnSwag = true;
                        break;

                    case ("part"):
                    case ("parts"):
                        entry.canSpawnOnPart = true;
                        break;

                    case ("car"):
                    case ("vehicle"):
                        entry.canSpawnOnVehicle = true;
                        break;
                    default:
                        break;

                }
            }

            
            ALL_TRAITS_SET.SetValue(entry.uid, 1);
            ALL_TRAITS_ENTRIES.Add(entry);
            uids.Add(entry.uid);
        }

        // The array is replaced whole after the loop, so it matches the entries parsed in this
        // call.
        ALL_TRAITS_UIDS = uids.ToArray();
    }

    /// <summary>
    /// Each row can add up to three entries, one each to the first, last and nick lists, depending
    /// on which name cells are filled. The type column works as in PopulateTraits, with any meaning
    /// every UnitType.
    /// </summary>
    internal void PopulateNames(CSVTable rawData)
    {
        ALL_NAMES_FIRST.Clear();
        ALL_NAMES_NICK.Clear();
        ALL_NAMES_LAST.Clear();
        HashSet<Dictionary<string, string>> rows = rawData.getAllRows();
        foreach (var pair in rows)
        {
            string text = UnityExtension.ExtractString(pair, "type");
            HashSet<UnitType> _types = new HashSet<UnitType>();
            switch (text)
            {
                case ("any"):
                    _types = new HashSet<UnitType>(GenericHelper.GetAllEnumValues<UnitType>());
                    break;
                default:
                    var _allTypes = text.Split(",");
                    foreach (var nameOfType in _allTypes)
                    {
                        _types.Add(GenericHelper.MatchDescription<UnitType>(nameOfType));
                    }
                    break;
            }

            var _genderString = UnityExtension.ExtractString(pair, "gender");
            var _genders = new List<Gender>();
            // Gender text other than any, woman, female, man or male leaves the list empty, so
            // that first name never passes GenerateRandomName's gender test.
            switch (_genderString)
            {
                case ("any"):
                    _genders.Add(Gender.MAN);
                    _genders.Add(Gender.WOMAN);
                    break;
                case ("woman"):
                case ("female"):
                    _genders.Add(Gender.WOMAN);
                    break;
                case ("man"):
                case ("male"):
                    _genders.Add(Gender.MAN);
                    break;
            }

            string firstName = UnityExtension.ExtractString(pair, "first_name");
            string lastName = UnityExtension.ExtractString(pair, "last_name");
            string nickName = UnityExtension.ExtractString(pair, "nick_name");
            NameEntry nameEntry;
            if (!string.IsNullOrEmpty(firstName))
            {
                nameEntry = new NameEntry();
                nameEntry.genders = _genders;
                nameEntry.types = _types.ToList();
                nameEntry.name = firstName;
                ALL_NAMES_FIRST.Add(nameEntry);
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                nameEntry = new NameEntry();
                // Last names and nicknames ignore the gender column and accept every Gender value.
                nameEntry.genders = GenericHelper.GetAllEnumValues<Gender>().ToList();
                nameEntry.types = _types.ToList();
                nameEntry.name = lastName;
                ALL_NAMES_LAST.Add(nameEntry);
            }

            if (!string.IsNullOrEmpty(nickName))
            {
                nameEntry = new NameEntry();
                nameEntry.genders = GenericHelper.GetAllEnumValues<Gender>().ToList();
                nameEntry.types = _types.ToList();
                nameEntry.name = nickName;
                ALL_NAMES_NICK.Add(nameEntry);
            }

        }
    }

    /// <summary>
    /// Builds one ItemCore per row. Gender, slot and unitType are read with the dictionary indexer
    /// instead of ExtractString, so a row without one of those columns throws KeyNotFoundException.
    /// For each variation, one sprite key per Gender value from GetKeyName goes into
    /// spriteCollector.
    /// </summary>
    internal void PopulateItemCores(CSVTable rawData, HashSet<string> spriteCollector)
    {
        ALL_ITEM_CORES.Clear();
        HashSet<Dictionary<string, string>> rows = rawData.getAllRows();
        foreach (var pair in rows)
        {
            ItemCore core = new ItemCore();
            core.uid = UnityExtension.ExtractString(pair, "uid");
            core.name = UnityExtension.ExtractString(pair, "name");
            // Any non-empty isBoss cell marks a boss core, and GetRandomItemCore never returns
            // boss cores.
            core.isBoss = UnityExtension.ExtractString(pair, "isBoss").Length > 0;
            core.gender = GenericHelper.MatchDescription<Gender>(pair["gender"]);
            core.minLevel = UnityExtension.ExtractInt(pair, "minLevel");
            core.maxLevel = UnityExtension.ExtractInt(pair, "maxLevel");
            core.slot = GenericHelper.MatchDescription<ItemType>(pair["slot"]);
            core.unitType = GenericHelper.MatchDescription<UnitType>(pair["unitType"]);
            core.group = UnityExtension.ExtractString(pair, "group");
            // An empty variations cell still gives one variation, the empty string, so every core
            // produces at least one set of sprite keys.
            core.variations = UnityExtension.ExtractString(pair, "variations").Split(",").ToList();
            core.description = UnityExtension.ExtractString(pair, "description");

            foreach (var variation in core.variations)
            {             
                foreach (Gender gender in GenericHelper.GetAllEnumValues<Gender>())
                {
                    string key = core.GetKeyName(gender, variation);
                    spriteCollector.Add(key);
                }
            }
            
            ALL_ITEM_CORES.Add(core);
        }
    }
    /// <summary>
    /// Each row is passed whole to the CharacterBarkEntry constructor, which reads its own columns.
    /// </summary>
    internal void PopulateWithDriverBarks(CSVTable rawData)
    {
        ALL_CHARACTER_BARKS.Clear();
        HashSet<Dictionary<string, string>> rows = rawData.getAllRows();
        foreach (var pair in rows)
        {
            CharacterBarkEntry entry = new CharacterBarkEntry(pair);
            ALL_CHARACTER_BARKS.Add(entry);
        }
    }

    /// <summary>
    /// Returns the first entry with this uid, or null when there is none;
    /// PopulateEventsWithRemainder relies on that null to put off choice and answer rows.
    /// </summary>
    public EventEntry GetEventEntryBy(string uid)
    {
        return ALL_EVENT_ENTRIES.Find(entry => entry.uid == uid);
    }

    /// <summary>
    /// The event and the difficulty are chosen independently of each other.
    /// </summary>
    public EventInstance GetRandomEvent()
    {
        var entry = ALL_EVENT_ENTRIES.RandomItem();
        return new EventInstance(entry, GenericHelper.GetRandomEnum<MapMarkerDifficulty>());
    }

    public EventResult GetRandomFishingEvent()
    {
        return ALL_FISHING_EVENTS.RandomItem();
    }

    /// <summary>
    /// A null or empty name returns null without looking in the dictionary.
    /// </summary>
    public Sprite GetSprite(string fromSpriteName)
    {
        if (string.IsNullOrEmpty(fromSpriteName)) return null;
        return ALL_SPRITES.GetValue(fromSpriteName);        
    }

   
    /// <summary>
    /// First and last names are both filtered by gender and unit type, but last names carry every
    /// Gender, so in effect only the unit type narrows them. The result is the two names joined by
    /// one space.
    /// </summary>
    public string GenerateRandomName(UnitType unitType, Gender gender)
    {
        NameEntry[] firstNames = ALL_NAMES_FIRST.Where(name => name.genders.Contains(gender) && name.types.Contains(unitType)).ToArray();
        NameEntry[] lastNames = ALL_NAMES_LAST.Where(name => name.genders.Contains(gender) && name.types.Contains(unitType)).ToArray();
        return firstNames.RandomItem().name + " " + lastNames.RandomItem().name;
    }

    /// <summary>
    /// Anything that is not a CharacterInstance is cast with as to VehicleInstance and handled by
    /// the vehicle overload.
    /// </summary>
    public TraitSet GetTraitsFor(CharacterOrVehicleInstance data, int quantity)
    {
        if (data is CharacterInstance) return GetTraitsFor(data as CharacterInstance, quantity);
        else return GetTraitsFor(data as VehicleInstance, quantity);
    }

    /// <summary>
    /// Starts from the non-core traits that list this unit type and can spawn on characters, then
    /// spends quantity levels. Each draw picks a random uid still in the pool. A trait already at
    /// MAX_LEVEL by absolute value, or one that is not upgradeable, is dropped from the pool
    /// without using up quantity. Otherwise its level rises by one and every trait it conflicts
    /// with leaves the pool. Example: quantity 3 with draws a, a, b gives a at level 2 and b at
    /// level 1, as long as b does not conflict with a.
    /// </summary>
    public TraitSet GetTraitsFor(CharacterInstance data, int quantity)
    {
        // Each filter returns a new set, so the RemoveValue calls below change only this local
        // pool and leave ALL_TRAITS_SET alone.
        TraitSet tempTraits = ALL_TRAITS_SET;
        tempTraits = FilterTraitsBy(tempTraits, false);
        tempTraits = FilterTraitsBy(tempTraits, data.unitType);
        tempTraits = FilterTraitsBy(tempTraits, canSpawnOnCharacter: true, false, false, false);

        TraitSet selectedTraits = new TraitSet();
        while (quantity > 0)
        {
            string pickedTrait = tempTraits.GetKeys().RandomItem();
            int existingValue = selectedTraits.GetValue(pickedTrait);
            if (Mathf.Abs(existingValue) == TraitEntry.MAX_LEVEL)
            {
                tempTraits.RemoveValue(pickedTrait);
                continue;
            }

            if(!GetTraitFrom(pickedTrait).isUpgradeable)
            {
                tempTraits.RemoveValue(pickedTrait);
                continue;
            }
            

            selectedTraits.SetValue(pickedTrait, existingValue + 1);
            quantity--;

            tempTraits = FilterTraitsBy(tempTraits, GetTraitFrom(pickedTrait).conflictsWith);
        }

        return selectedTraits;
    }

    /// <summary>
    /// Works like the character overload but skips the unit type and upgradeable checks. The pool
    /// is the non-core traits that can spawn on vehicles, and a trait is dropped once it reaches
    /// MAX_LEVEL or conflicts with one already chosen.
    /// </summary>
    public TraitSet GetTraitsFor(VehicleInstance data, int quantity)
    {
        TraitSet tempTraits = ALL_TRAITS_SET;
        tempTraits = FilterTraitsBy(tempTraits, false);
        tempTraits = FilterTraitsBy(tempTraits, false, false, true, false);
        
        TraitSet selectedTraits = new TraitSet();
        while (quantity > 0)
        {
            string pickedTrait = tempTraits.GetKeys().RandomItem();
            int existingValue = selectedTraits.GetValue(pickedTrait);

            if (Mathf.Abs(existingValue) == TraitEntry.MAX_LEVEL)
            {
                tempTraits.RemoveValue(pickedTrait);
                continue;
            }    
            
            selectedTraits.SetValue(pickedTrait, existingValue + 1);
            quantity--;

            tempTraits = FilterTraitsBy(tempTraits, GetTraitFrom(pickedTrait).conflictsWith);
        }

        return selectedTraits;
    }

    public TraitSet GetTraitsForItem(UnitType unitType, int quantity)
    {
        TraitSet tempTraits = ALL_TRAITS_SET;
        TraitSet selectedTraits = new TraitSet();

        tempTraits = FilterTraitsBy(tempTraits, false);
        tempTraits = FilterTraitsBy(tempTraits, unitType);

        return selectedTraits;
    }

    /// <summary>
    /// Linear search by uid; returns null when the uid has no entry.
    /// </summary>
    public TraitEntry GetTraitFrom(string uid)
    {
        return ALL_TRAITS_ENTRIES.Find(trait => trait.uid == uid);
    }

    /// <summary>
    /// Copies the traits whose entry lists this unit type, keeping their levels.
    /// </summary>
    public TraitSet FilterTraitsBy(TraitSet source, UnitType unitType)
    {
        TraitSet ts = new TraitSet();
        foreach (var sourceUid in source.GetKeys())
        {
            var sourceTrait = GetTraitFrom(sourceUid);
            if (!sourceTrait.unitTypes.Contains(unitType)) continue;
            ts.SetValue(sourceUid, source.GetValue(sourceUid));
        }
        return ts;
    }

    /// <summary>
    /// Keeps the traits whose category from TraitSet.GetCategory equals the given slot.
    /// </summary>
    public TraitSet FilterTraitsBy(TraitSet source, VehicleSlot slot)
    {
        TraitSet ts = new TraitSet();
        foreach (var sourceUid in source.GetKeys())
        {
            if (TraitSet.GetCategory(sourceUid) != slot) continue;
            ts.SetValue(sourceUid, source.GetValue(sourceUid));
        }
        return ts;
    }

    /// <summary>
    /// Keeps traits at or above minLevel. The comparison mixes int and uint, which C# evaluates as
    /// long, so a negative level is dropped instead of wrapping to a large unsigned value.
    /// </summary>
    public TraitSet FilterTraitsBy(TraitSet source, uint minLevel)
    {
        TraitSet ts = new TraitSet();
        foreach (var sourceUid in source.GetKeys())
        {

            if (source.GetValue(sourceUid) < minLevel) continue;
            ts.SetValue(sourceUid, source.GetValue(sourceUid));
        }
        return ts;
    }

    /// <summary>
    /// Drops every trait whose uid appears in conflicts; the trait generators call it after each
    /// pick so conflicting traits cannot be chosen later.
    /// </summary>
    public TraitSet FilterTraitsBy(TraitSet source, string[] conflicts)
    {
        TraitSet ts = new TraitSet();
        foreach (string sourceUid in source.GetKeys())
        {
            var sourceTrait = GetTraitFrom(sourceUid);
            if (conflicts.Contains(sourceTrait.uid)) continue;
            ts.SetValue(sourceUid, source.GetValue(sourceUid));
        }
        return ts;
    }

    /// <summary>
    /// Keeps only core traits when isCore is true, and only regular traits when it is false.
    /// </summary>
    public TraitSet FilterTraitsBy(TraitSet source, bool isCore)
    {
        TraitSet ts = new TraitSet();
        foreach (string sourceUid in source.GetKeys())
        {
            var sourceTrait = GetTraitFrom(sourceUid);
            if (sourceTrait.isCore != isCore) continue;
            ts.SetValue(sourceUid, source.GetValue(sourceUid));
        }
        return ts;
    }

    /// <summary>
    /// Keeps traits that have a VehicleSlot category and drops those whose category is NONE.
    /// </summary>
    public TraitSet FilterTraitsByAbilities(TraitSet source)
    {

        TraitSet ts = new TraitSet();
        foreach (string sourceUid in source.GetKeys())
        {
            if (TraitSet.GetCategory(sourceUid) == VehicleSlot.NONE) continue;

            ts.SetValue(sourceUid, source.GetValue(sourceUid));            
        }
        return ts;
    }

    /// <summary>
    /// A trait passes if it has at least one spawn flag that the caller set to true. A false
    /// argument means that flag is not required, not that it must be false. Example: (true, false,
    /// false, false) keeps a trait marked for both characters and vehicles, and all-false arguments
    /// return an empty set.
    /// </summary>
    public TraitSet FilterTraitsBy(TraitSet source, bool canSpawnOnCharacter, bool canSpawnOnSwag, bool canSpawnOnVehicle, bool canSpawnOnPart)
    {
        TraitSet ts = new TraitSet();
        foreach (var sourceUid in source.GetKeys())
        {
            var sourceTrait = GetTraitFrom(sourceUid);
            if (
                (sourceTrait.canSpawnOnCharacter == canSpawnOnCharacter && canSpawnOnCharacter) ||
                (sourceTrait.canSpawnOnSwag == canSpawnOnSwag && canSpawnOnSwag) ||
                (sourceTrait.canSpawnOnVehicle == canSpawnOnVehicle && canSpawnOnVehicle) ||
                (sourceTrait.canSpawnOnPart == canSpawnOnPart && canSpawnOnPart)
                )
                ts.SetValue(sourceUid, source.GetValue(sourceUid));
        }
        return ts;
    }

	/// <summary>
	/// Builds a finish-line race with a random difficulty, length and rewards, plus a title and
	/// description picked from the track lists.
	/// </summary>
	public RaceInstance GetRandomRace()
	{
		RaceInstance race = new RaceInstance(RaceType.REACH_FINISH_LINE_FIRST);
		MapMarkerDifficulty difficulty = GenericHelper.GetRandomEnum<MapMarkerDifficulty>();
		// uint bounds take the float Range, so after truncation the base length is MIN_LENGTH to
		// MAX_LENGTH - 1, and MAX_LENGTH only when the roll is exactly 1.
		// MEDIUM adds 5 and HARD adds 10.
		uint length = (uint)UnityEngine.Random.Range(RaceInstance.MIN_LENGTH, RaceInstance.MAX_LENGTH);
		int cashReward = 0;
        int infamyReward = 0;
		uint itemsReward = 0;

		// Each reward is its base times 1 plus Random.value, which lies in 0 to 1 inclusive, then
		// truncated. EASY gives cash 2 to 4 and infamy 3 to 6, MEDIUM cash 4 to 8 and infamy 4 to
		// 8, and HARD cash 6 to 12 and infamy 9 to 18, with each top value reached only on a roll
		// of exactly 1. The integer Random.Range leaves out its upper bound, so items are 0 to 1,
		// 0 to 2 and 1 to 2. A difficulty outside these three cases leaves all rewards at zero.
		switch (difficulty)
		{
			case MapMarkerDifficulty.EASY:
				cashReward = (int)(2.0f * (1.0f + UnityEngine.Random.value));
				infamyReward = (int)(3.0f * (1.0f + UnityEngine.Random.value));
                itemsReward = (uint)UnityEngine.Random.Range(0, 2);
				break;
			case MapMarkerDifficulty.MEDIUM:
				length += 5;
				cashReward = (int)(4.0f * (1.0f + UnityEngine.Random.value));
                infamyReward = (int)(4.0f * (1.0f + UnityEngine.Random.value));
                itemsReward = (uint)UnityEngine.Random.Range(0, 3);
				break;
			case MapMarkerDifficulty.HARD:
				length += 10;
				cashReward = (int)(6.0f * (1.0f + UnityEngine.Random.value));
                infamyReward = (int)(9.0f * (1.0f + UnityEngine.Random.value));
                itemsReward = (uint)UnityEngine.Random.Range(1, 3);
				break;
		}

		race.difficulty = difficulty;
		race.trackLength = length;

		string pickedTitle = "";
		string pickedDescription = "";

        // Shuffling reorders the shared list in place, and the loop then takes the first title
        // that differs from the previous race's title. If every title equals the previous one, the
        // last title checked is used; an empty list leaves the title empty.
        ALL_RACE_TRACK_NAMES.Shuffle();
        for(int index = 0; index < ALL_RACE_TRACK_NAMES.Count; index++)
        {
            pickedTitle = ALL_RACE_TRACK_NAMES[index];
            if(pickedTitle != lastTitle)
            {
                break;
            }
        }
        // Remembered so that the next call avoids repeating this title.
        lastTitle = pickedTitle;

        // The description is picked by the same rule but on its own, so it need not come from the
        // title's row.
        ALL_RACE_TRACK_DESCRIPTIONS.Shuffle();
        for (int index = 0; index < ALL_RACE_TRACK_DESCRIPTIONS.Count; index++)
        {
            pickedDescription = ALL_RACE_TRACK_DESCRIPTIONS[index];
            if (pickedDescription != lastDescription)
            {
                break;
            }
        }
        lastDescription = pickedDescription;




        race.title = pickedTitle;
        race.description = pickedDescription;

        race.rewards.cash = cashReward;
        race.rewards.infamy = infamyReward;

        // Each reward item gets a random core from any spawnable slot and its own trait roll.
        for (int index = 0; index < itemsReward; index++)
        {
            race.rewards.items.Add(GetRandomItemInstance());
        }

        return race;
	}

    /// <summary>
    /// Vehicle slots used for random parts and reward items. FRAME is not included, so frames must
    /// be asked for explicitly, as GetRandomVehicle does.
    /// </summary>
    static List<ItemType> SPAWNABLE_CAR_SLOTS = new List<ItemType>
    {
        ItemType.ENGINE,
        ItemType.ORNAMENT,
        ItemType.TIRE,
        ItemType.FLAIR,
    };
    

    /// <summary>
    /// Character slots used for random swag; BODY and HEAD are not included.
    /// </summary>
    static List<ItemType> SPAWNABLE_DRIVER_SLOTS = new List<ItemType>
    {
        ItemType.HAT,
        ItemType.TORSO,
        ItemType.LEGS,
        ItemType.FEET,
        ItemType.HANDS,
    };
    

    /// <summary>
    /// Static initializers run in textual order, so this union must stay below both lists it reads,
    /// or it would see null.
    /// </summary>
    static List<ItemType> SPAWNABLE_ITEM_SLOTS = SPAWNABLE_CAR_SLOTS.Union(SPAWNABLE_DRIVER_SLOTS).ToList();

    /// <summary>
    /// A Random.value at or below 0.5 chooses the character side and anything higher chooses the
    /// vehicle side; a slot from that side is then picked.
    /// </summary>
    public static ItemType GetRandomItemSlot()
    {
        if(UnityEngine.Random.value <= 0.5f)
        {
            return GetRandomItemSlot(DriverOrCar.CHARACTER);
        }
        return GetRandomItemSlot(DriverOrCar.VEHICLE);
    }

    public static ItemType GetRandomItemSlot(DriverOrCar driverOrCar)
    {
        if(driverOrCar == DriverOrCar.VEHICLE)
        {
            return SPAWNABLE_CAR_SLOTS.RandomItem();
        }
        else
        {
            return SPAWNABLE_DRIVER_SLOTS.RandomItem();
        }
    }
    
	/// <summary>
	/// Always equips a frame and two tires, one on the back slot and one on the front. Engine,
	/// ornament and flair each appear on their own with probability partChance, so 0 gives only the
	/// frame and tires. The birth name is the frame core's name and variation. After 2 to 5 regular
	/// trait levels from GetTraitsFor, the rest of a ten-level budget goes to core vehicle traits:
	/// with 3 regular levels, 7 core levels are spread by random picks.
	/// </summary>
	public VehicleInstance GetRandomVehicle(float partChance = 0.5f)
	{
		VehicleInstance instance = new VehicleInstance();
		ItemInstance item = GetRandomItemInstanceForType(ItemType.FRAME);
		instance.EquipItem(item);

		if (UnityEngine.Random.value <= partChance)
		{
			instance.EquipItem(GetRandomItemInstanceForType(ItemType.ENGINE));
		}
		if (UnityEngine.Random.value <= partChance)
		{
			instance.EquipItem(GetRandomItemInstanceForType(ItemType.ORNAMENT));
		}
		if (UnityEngine.Random.value <= partChance)
		{
			instance.EquipItem(GetRandomItemInstanceForType(ItemType.FLAIR));
		}

		instance.EquipItem(GetRandomItemInstanceForType(ItemType.TIRE), EquipmentSlot.TIRE_BACK);
		instance.EquipItem(GetRandomItemInstanceForType(ItemType.TIRE), EquipmentSlot.TIRE_FRONT);

		string birthName = item.core.name + ", " + item.variation;
		instance.setBirthName(birthName);

		int traitQuantity = UnityEngine.Random.Range(2, 6);
		instance.characterTraits = GetTraitsFor(instance, traitQuantity);

		// The core pool is built once before the loop, and its keys are drawn with replacement, so
		// a repeated key adds to the same trait's level.
		InfiniteLoopDebugger.Reset();
		TraitSet tset = ALL_TRAITS_SET;
        tset = FilterTraitsBy(tset, true);
        tset = FilterTraitsBy(tset, false, false, true, false);
        for (int ix = 10 - traitQuantity; ix > 0; ix--)
		{
			InfiniteLoopDebugger.Tick();
			string key = tset.GetKeys().RandomItem();
			int currentValue = instance.characterTraits.GetValue(key);
			instance.characterTraits.SetValue(key, currentValue + 1);
		}

		return instance;
	}

	/// <summary>
	/// Fills the driver, shotgun and support seats with new characters and adds a new vehicle.
	/// </summary>
	public CharacterAndVehicleInstance GetRandomTeam(float swagChance = 0.5f, float partChance = 0.5f)
	{
		CharacterAndVehicleInstance instance = new CharacterAndVehicleInstance();
		instance.driverInstance = GetRandomCharacter(0.0f); // Always spawn driver without swag
		instance.shotgunInstance = GetRandomCharacter(0.0f); // Always spawn shotgun without swag
		instance.supportInstance = GetRandomCharacter(0.0f); // Always spawn support without swag
		instance.vehicleInstance = GetRandomVehicle(0.0f); // Never get a part
        return instance;
	}

	/// <summary>
	/// Rolls unit type, skin colour and gender, then equips a random instance of every item core
	/// whose gender and unit type match, whose group equals the skin colour's description, and
	/// whose slot is BODY or NONE. The swag count is the number of integers below 5 × swagChance:
	/// 0.5 gives 3 items, 1 gives 5 and 0 gives none. Traits follow the vehicle pattern, with 1 to
	/// 5 regular levels and the rest of ten as core character traits. A birth name and an optional
	/// nickname are added last.
	/// </summary>
	public CharacterInstance GetRandomCharacter(float swagChance = 0.5f)
	{
		CharacterInstance charInstance = new CharacterInstance() 
		{
			unitType = GenericHelper.GetRandomEnum<UnitType>(),
			skinColor = GenericHelper.GetRandomEnum<SkinColor>(),
			gender = GenericHelper.GetRandomEnum<Gender>(),
		};

		foreach (var itemCore in ALL_ITEM_CORES)
		{
			if(itemCore.gender != charInstance.gender) continue;
            if(itemCore.group != charInstance.skinColor.GetDescription()) continue;
            if(itemCore.unitType != charInstance.unitType) continue;
            if(itemCore.slot != ItemType.BODY  && itemCore.slot != ItemType.NONE) continue;
			charInstance.EquipItem(GetRandomItemInstance(itemCore));		
		}

        
        int swag;
        for(swag = 0; swag < (5.0f * swagChance); swag++)
        {
            charInstance.EquipItem(GetRandomItemInstanceSwag());
        }


		int traitQuantity = UnityEngine.Random.Range(1, 6);
		charInstance.characterTraits = GetTraitsFor(charInstance, traitQuantity);

		InfiniteLoopDebugger.Reset();
		for (int ix = 10 - traitQuantity; ix > 0; ix--)
		{
			InfiniteLoopDebugger.Tick();
            // The pool is rebuilt on every pass and comes out the same each time: core traits that
            // can spawn on characters.
            TraitSet tset = ALL_TRAITS_SET;
            tset = FilterTraitsBy(tset, true);
            tset = FilterTraitsBy(tset, true, false, false, false);
			string key = tset.GetKeys().RandomItem();
            
			int currentValue = charInstance.characterTraits.GetValue(key);
            charInstance.characterTraits.SetValue(key, currentValue + 1);
		}

        // The name is drawn only from first and last names that match this character's unit type
        // and gender.
        string pickedName = GenerateRandomName(charInstance.unitType, charInstance.gender);
        charInstance.setBirthName(pickedName);


        NameEntry[] nicknames = null;

        // 50% chance of having a nickname
        if (UnityEngine.Random.value < 0.5f)
        {
            nicknames = ALL_NAMES_NICK.Where(name => name.genders.Contains(charInstance.gender) && name.types.Contains(charInstance.unitType)).ToArray();
            if (nicknames.Length > 0)
            {
                charInstance.nickname = nicknames.RandomItem().name;
            }
        }

        // Start with maximum Health / 2 HP
        charInstance.ApplyDamage(charInstance.MaxHealth / 2);


        return charInstance;
	}

    /// <summary>
    /// Random part for a vehicle slot, with traits rolled for that part.
    /// </summary>
    public ItemInstance GetRandomItemInstancePart()
    {
        return GetRandomItemInstance(GetRandomPartItemCore());
    }

    public ItemInstance GetRandomItemInstanceSwag()
    {
        return GetRandomItemInstance(GetRandomSwagItemCore());
    }

    public ItemInstance GetRandomItemInstanceForType(ItemType type)
    {
        return GetRandomItemInstance(GetRandomItemCore(type));
    }

    /// <summary>
    /// With no core given, one is drawn from any spawnable slot. Trait levels come from traits
    /// allowed on swag when the core's slot is a driver slot, or on parts when it is a car slot or
    /// FRAME. Cores in any other slot, such as BODY, get an empty pool and no traits. The level
    /// count runs from minLevel to maxLevel inclusive, because the integer Random.Range leaves out
    /// its upper bound; for example, 1 and 3 give 1, 2 or 3 levels.
    /// </summary>
    public ItemInstance GetRandomItemInstance(ItemCore itemCore = null)
	{
		if(itemCore == null)
        {
            itemCore = GetRandomItemCore();
        }
        ItemInstance instance = new ItemInstance(itemCore);
		TraitSet tempTraits = ALL_TRAITS_SET;
		tempTraits = FilterTraitsBy(tempTraits, canSpawnOnCharacter: false
            , canSpawnOnSwag: SPAWNABLE_DRIVER_SLOTS.Contains(itemCore.slot)
            , canSpawnOnVehicle: false
            , canSpawnOnPart: SPAWNABLE_CAR_SLOTS.Union(new List<ItemType>() { ItemType.FRAME }).Contains(itemCore.slot));

		InfiniteLoopDebugger.Reset();
		int levelsToPick = UnityEngine.Random.Range(itemCore.minLevel, itemCore.maxLevel + 1);
		// Stops early when the pool runs out. A trait already at TRAIT_LEVEL_MAX is dropped
		// without using a level, and the tick counts only successful picks.
		while(tempTraits.Count > 0 && levelsToPick > 0)
		{
			string pickedTrait = tempTraits.GetKeys().RandomItem();
			int existingvalue = instance.traits.GetValue(pickedTrait);
			if(existingvalue == TRAIT_LEVEL_MAX)
			{
				tempTraits.RemoveValue(pickedTrait);
				continue;
			}
			instance.traits.SetValue(pickedTrait, existingvalue + 1);
			levelsToPick--;

			InfiniteLoopDebugger.Tick();
		}
		return instance;
	}      

    /// <summary>
    /// Linear search; returns null when no core has this uid.
    /// </summary>
    public ItemCore GetItemCoreById(string id)
    {
        foreach (var itemCore in ALL_ITEM_CORES)
        {
            if (itemCore.uid == id) return itemCore;
        }

        return null;
    }

    /// <summary>
    /// Returns a random ItemCore that is either a hat, torso, legs, feet or hands
    /// </summary>
    public ItemCore GetRandomSwagItemCore()
    {
        return GetRandomItemCore(DriverOrCar.CHARACTER);
    }

    /// <summary>
    /// Returns a random ItemCore that is either an orniment, engine, flair or tire
    /// </summary>
    public ItemCore GetRandomPartItemCore()
    {
        return GetRandomItemCore(DriverOrCar.VEHICLE);
    }

    /// <summary>
    /// Returns a random ItemCore from any spawnable driver or car item type
    /// </summary>
    public ItemCore GetRandomItemCore()
    {
        return GetRandomItemCore(GetRandomItemSlot());        
    }

    /// <summary>
    /// Returns a random item core from the ones belonging to one of the DriverOrCar choices.
    /// CHARACTER cores are hats, torso, legs, feet and hands
    /// VEHICLE cores are ornaments, engines, tires and flairs
    /// </summary>
    public ItemCore GetRandomItemCore(DriverOrCar driverOrcar)
    {
        return GetRandomItemCore(GetRandomItemSlot(driverOrcar));
    }

    /// <summary>
    /// Shuffles the shared list in place and returns the first non-boss core for the slot, which
    /// gives a random choice among them. It throws when no such core exists, so a returned core is
    /// never null.
    /// </summary>
    public ItemCore GetRandomItemCore(ItemType slot)
	{        
        ALL_ITEM_CORES.Shuffle();
        foreach (var itemCore in ALL_ITEM_CORES)
        {
            if (itemCore.slot == slot && !itemCore.isBoss) return itemCore;
        }
        throw new Exception("Never should return null, the fuck is happening?");
	}
    
    /// <summary>
    /// Returns the display label for a map page, with line breaks for two-line labels; pages not
    /// listed give an empty string.
    /// </summary>
    internal string getMapPageTitle(MapPage mapPage)
    {
        switch (mapPage)
        {
            case (MapPage.HOME):
                return "Home";
            case (MapPage.CHARACTER_MANAGER):
                return "Drivers\nManager";
            case (MapPage.CHARACTER_PROFILE):
                return "Driver\nProfile";
            case (MapPage.VEHICLE_PROFILE):
                return "Car\nProfile";
            case (MapPage.SHOP):
                return "Shop";
            case (MapPage.RACE_MANAGER):
                return "Race\nManager";
            default:
                return "";
        }
    }
    
    /// <summary>
    /// Both tire slots map to TIRE, and slots not listed fall back to HEAD.
    /// </summary>
    public static ItemType GetDefaultItemTypeFromEquipmentSlot(EquipmentSlot slot)
    {
        switch (slot)
        {
            case EquipmentSlot.HEAD: return ItemType.HEAD;
            case EquipmentSlot.BODY: return ItemType.BODY;
            case EquipmentSlot.HAT: return ItemType.HAT;
            case EquipmentSlot.TORSO: return ItemType.TORSO;
            case EquipmentSlot.LEGS: return ItemType.LEGS;
            case EquipmentSlot.FEET: return ItemType.FEET;
            case EquipmentSlot.HANDS: return ItemType.HANDS;
            case EquipmentSlot.CLASS: return ItemType.CLASS;
            case EquipmentSlot.ENGINE: return ItemType.ENGINE;
            case EquipmentSlot.FRAME: return ItemType.FRAME;
            case EquipmentSlot.ORNAMENT: return ItemType.ORNAMENT;
            case EquipmentSlot.FLAIR: return ItemType.FLAIR;
            case EquipmentSlot.TIRE_BACK:
            case EquipmentSlot.TIRE_FRONT:
                return ItemType.TIRE;
            default: return ItemType.HEAD;
        }
    }

    /// <summary>
    /// TIRE maps to TIRE_FRONT, so converting TIRE_BACK to an item type and back gives TIRE_FRONT;
    /// types not listed fall back to HEAD.
    /// </summary>
    public static EquipmentSlot GetDefaultEquipmentSlotForItemType(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.HEAD: return EquipmentSlot.HEAD;
            case ItemType.BODY: return EquipmentSlot.BODY;
            case ItemType.HAT: return EquipmentSlot.HAT;
            case ItemType.TORSO: return EquipmentSlot.TORSO;
            case ItemType.LEGS: return EquipmentSlot.LEGS;
            case ItemType.FEET: return EquipmentSlot.FEET;
            case ItemType.HANDS: return EquipmentSlot.HANDS;
            case ItemType.CLASS: return EquipmentSlot.CLASS;
            case ItemType.ENGINE: return EquipmentSlot.ENGINE;
            case ItemType.FRAME: return EquipmentSlot.FRAME;
            case ItemType.ORNAMENT: return EquipmentSlot.ORNAMENT;
            case ItemType.FLAIR: return EquipmentSlot.FLAIR;
            case ItemType.TIRE: return EquipmentSlot.TIRE_FRONT;
            default: return EquipmentSlot.HEAD;
        }
    }
    /// <summary>
    /// Title and description of the most recent GetRandomRace call, starting empty; as static
    /// fields they are shared by all instances and are not saved with the asset.
    /// </summary>
    static string lastTitle = "";
    static string lastDescription = "";
}
