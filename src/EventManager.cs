/*
 * Runs the event popup. Render shows an event's title, description and up to three shuffled
 * choices, one of which may be the elite choice. Clicking a choice calls RenderResult, which rolls
 * the d20s, adds elite trait bonuses, picks a win or lose result and applies it through
 * GenerateRewards. RenderFishing skips the question and applies a given result directly.
 * GenerateRewards changes the player profile and map held by MapManager and spawns one row per
 * reward or penalty. Close hides every panel and consumes one map action.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    [SerializeField]
    protected GameDataProvider gameDataProvider;
    [SerializeField]
    protected MapManager mapManager;

    [SerializeField]
    protected Text title;
    [SerializeField]
    protected Text description;

    [Header("Question")]
    [SerializeField]
    protected GameObject question;
    [SerializeField]
    protected EventChoiceController choiceNormalPrefab;
    [SerializeField]
    protected EventChoiceController choiceWithElitesPrefab;
    [SerializeField]
    protected GameObject choiceContainer;

    [Header("Answer")]
    [SerializeField]
    protected GameObject answer;
    [SerializeField]
    protected Text answerText;
    [SerializeField]
    protected GameObject rewardsOrPenaltiesContainer;
    [SerializeField]
    protected List<DiceController> d6Dices;
    [SerializeField]
    protected EventRewardOrPenaltyController rewardOrPenaltyControllerPrefab;
    [SerializeField]
    protected DiceController d20YourRoll;
    [SerializeField]
    protected DiceController d20EnemyRoll;
    [SerializeField]
    protected Text yourRollText;
    [SerializeField]
    protected Text enemyRollText;

    [Header("Fishing")]
    [SerializeField]
    protected GameObject fishing;
    [SerializeField]
    protected Text fishingDescription;
    [SerializeField]
    protected GameObject fishingRewardsContainer;

    /// <summary>
    /// The result is applied as soon as this runs, before the player closes the fishing panel.
    /// </summary>
    public void RenderFishing(EventResult fishingResult)
    {
        title.text = fishingResult.title;

        //generate rewards/penalties
        GenerateRewards(fishingResult, fishingRewardsContainer, fishingDescription);

        fishing.SetActive(true);
        // The popup object is activated last, after its content is filled in.
        gameObject.SetActive(true);
    }

    public void Render(EventInstance eventInstance)
    {
        EventEntry eventToRender = eventInstance.eventEntry;

        title.text = eventToRender.title;
        description.text = eventToRender.description;

        List<EventChoice> usableChoices = new List<EventChoice>();
        // Elite slots come from the player profile; null entries count as empty and get no button.
        CharacterInstance[] elites = mapManager.playerProfile.eliteCharacters;

        List<EventChoice> normalChoices = eventToRender.choices.GetValues();
        // Find returns only the first elite choice; any further elite choices stay among the
        // normal ones.
        EventChoice eliteChoice = normalChoices.Find(choice => choice.isEliteChoice);
        if (eliteChoice != null) normalChoices.Remove(eliteChoice);

        //Take out elite choice, get maximum 2 other choices, and add the elite one if we have elites
        normalChoices.Shuffle();

        // The elite choice is offered when a random value is at most 0.5, and only if the event
        // has one and at least one elite slot is filled; e.g. 5 normal choices then give 2 random
        // normal ones plus the elite, otherwise 3 normal ones.
        if (eliteChoice != null && UnityEngine.Random.value <= 0.5f && elites != null && elites.CountNulls() < elites.Length)
        {
            // Min caps the range at the list size, so an event with one normal choice gives that
            // one plus the elite.
            usableChoices.AddRange(normalChoices.GetRange(0, normalChoices.Count.Min(2)));
            usableChoices.Add(eliteChoice);
        }
        else
        {
            usableChoices.AddRange(normalChoices.GetRange(0, normalChoices.Count.Min(3)));
        }

        //Generate question choices
        choiceContainer.RemoveChildren();
        // Choices are numbered from 1 in shuffled order, and every controller calls back into
        // RenderResult.
        for (int i = 0; i < usableChoices.Count; i++)
        {
            EventChoice eventChoice = usableChoices[i];
            EventChoiceController controller = null;
            if (eventChoice.isEliteChoice)
            {
                controller = Instantiate(choiceWithElitesPrefab, choiceContainer.transform);
                // Elites are passed so the controller makes one button per elite; a click calls
                // RenderResult with that elite.
                controller.SetData(i + 1, eventChoice, new UnityAction<EventChoice, CharacterInstance>(RenderResult), elites);
            }
            else
            {
                controller = Instantiate(choiceNormalPrefab, choiceContainer.transform);
                // Without elites, RenderResult receives a null elite.
                controller.SetData(i + 1, eventChoice, new UnityAction<EventChoice, CharacterInstance>(RenderResult));
            }
        }

        // Only the question panel turns on; the answer panel stays hidden until a choice is
        // clicked.
        question.SetActive(true);
        gameObject.SetActive(true);   
    }

    void RenderResult(EventChoice choice, CharacterInstance elite = null)
    {
        // The choices are hidden before the answer panel is filled and shown.
        question.SetActive(false);

        // Random.Range with ints excludes the upper bound, so yourRoll is 1 to 20 and enemyRoll is
        // 1 to dc. A dc of 1 or less gives 1.
        int yourRoll = UnityEngine.Random.Range(1, 21);
        int enemyRoll = UnityEngine.Random.Range(1, choice.dc + 1);

        // Bonuses raise only the player's total; enemyRoll is compared as rolled.
        int totalRoll = yourRoll;
        List<int> diceRolls = new List<int>();
        if (elite != null)
        {
            // Trait values are read from the elite's combined traits, and each name in
            // bonusTraitsFrom is checked once.
            TraitSet traits = elite.GetCombinedTraits();
            //For each trait needed, see if they have it, if yes, get value and add
            //Render needed dices, if they don't have it, set them to "off"
            foreach (string trait in choice.bonusTraitsFrom)
            {
                int traitValue = traits.GetValue(trait);
                if (traitValue > 0)
                {
                    diceRolls.Add(traitValue);
                    totalRoll += traitValue;
                }
            }
            //Set active dices
            for (int i = 0; i < d6Dices.Count; i++)
            {
                DiceController dice = d6Dices[i];
                // With more bonuses than dice, only the first d6Dices.Count are shown, but all of
                // them still count toward totalRoll; e.g. 3 bonuses with 2 dice show 2.
                if (i < diceRolls.Count)
                {
                    dice.Render(diceRolls[i]);
                }
                else
                {
                    dice.Render(0);
                }
            }
        }
        else
        {
            // Every die shows 0 when no elite was chosen, which clears its sprite.
            d6Dices.ForEach(dice => dice.Render(0));
        }

        //Check if roll > difficlty check
        //Get outcome. Result from choice varies
        //Render result text

        d20YourRoll.Render(yourRoll);
        d20EnemyRoll.Render(enemyRoll);
        yourRollText.text = yourRoll.ToString();
        enemyRollText.text = enemyRoll.ToString();

        EventResult result = null;
        // Ties go to the player; e.g. a roll of 9 plus a bonus of 3 gives 12, which wins against
        // an enemy roll of 12.
        if (totalRoll >= enemyRoll)
        {
            result = choice.resultsWin.RandomItem();
        }
        else
        {
            result = choice.resultsLose.RandomItem();
        }

        // If the chosen list gives null, a result is drawn from the win and lose results together,
        // so it can come from either list.
        if(result == null) result = choice.resultsWin.Concat(choice.resultsLose).ToArray().RandomItem();

        // The result's effects are applied and listed before the answer panel is shown.
        GenerateRewards(result, rewardsOrPenaltiesContainer, answerText);

        answer.SetActive(true);
    }

    /// <summary>
    /// Shows the result text with "&lt;br&gt;" turned into newlines and clears old rows. For each
    /// entry except LOYALTY it spawns a row, activates the matching icon or renderer, sets the
    /// label and applies the change. Callers pass their own container and text field, so the
    /// fishing and answer panels share this logic.
    /// </summary>
    void GenerateRewards(EventResult result, GameObject rewardsOrPenaltiesContainer, Text descriptionTextField)
    {
        descriptionTextField.text = result.description.Replace("<br>", "\n");

        rewardsOrPenaltiesContainer.RemoveChildren();
        foreach (EventRewardOrPenalty reward in result.rewardsAndPenalties)
        {
            EventRewardOrPenaltyController controller = null;
            EventResultType rewardType = reward.type;
            string value = reward.value;
            // LOYALTY entries get no row and change nothing here.
            if (rewardType == EventResultType.LOYALTY) continue;

            int parsedValue = 0;
            // Text that is not a number, such as "max" or an item id, parses to 0.
            int.TryParse(reward.value, out parsedValue);
            string signedValue = "";
            // Gives the label an explicit sign: -3 shows "-3", 5 shows "+5" and 0 shows "0".
            if (parsedValue < 0) signedValue = "-";
            else if (parsedValue > 0) signedValue = "+";
            signedValue = signedValue + Mathf.Abs(parsedValue);

            // A fresh row is created before the type is handled.
            controller = Instantiate(rewardOrPenaltyControllerPrefab, rewardsOrPenaltiesContainer.transform);
            switch (rewardType)
            {
                case EventResultType.NONE:
                    // Throwing here stops the remaining entries of this result from being
                    // processed.
                    throw new Exception("Should never arrive here");
                //basic
                case EventResultType.TIME:
                    controller.time.SetActive(true);
                    controller.label.text = "Turns " + signedValue;

                    // A negative value consumes nothing.
                    mapManager.ConsumeActions((uint)Mathf.Max(parsedValue, 0));
                    break;
                case EventResultType.CASH:
                    controller.cash.SetActive(true);
                    controller.label.text = "Cash " + signedValue;

                    // Cash goes in AddCurrency's first argument and infamy in its second; negative
                    // values are passed as they are.
                    mapManager.playerProfile.AddCurrency(parsedValue, 0);
                    break;
                case EventResultType.INFAMY:
                    controller.infamy.SetActive(true);
                    controller.label.text = "Infamy " + signedValue;

                    mapManager.playerProfile.AddCurrency(0, parsedValue);
                    break;
                //car hp
                case EventResultType.CAR_HP:
                    // A random owned vehicle takes the HP change and is shown on the row.
                    VehicleInstance hpCar = mapManager.playerProfile.vehicles.GetValues().RandomItem();
                    controller.carRenderer.Render(hpCar);
                    controller.carRenderer.gameObject.SetActive(true);

                    // "max" heals by uint.MaxValue and "min" or "zero" damages by uint.MaxValue.
                    // Any other value damages or heals by its parsed amount, so text that is not a
                    // number heals by 0.
                    switch (value)
                    {
                        case "max":
                            hpCar.FixOrHeal(uint.MaxValue);
                            controller.label.text = "MAX HP";
                            break;
                        case "min":
                        case "zero":
                            hpCar.ApplyDamage(uint.MaxValue);
                            controller.label.text = "TAKEN OUT";
                            break;
                        default:
                            if (parsedValue < 0)
                            {
                                // Mathf.Abs turns e.g. -4 into 4 points of damage, so the uint
                                // cast never sees a negative number.
                                hpCar.ApplyDamage((uint)Mathf.Abs(parsedValue));
                            }
                            else
                            {
                                hpCar.FixOrHeal((uint)parsedValue);
                            }
                            controller.label.text = "HP " + signedValue;
                            break;
                    }
                    break;
                //car ownership
                case EventResultType.CAR_OWNED:
                    // A new random vehicle is added whatever the value's sign; the value only
                    // changes the label.
                    VehicleInstance ownedCar = gameDataProvider.GetRandomVehicle();
                    controller.carRenderer.Render(ownedCar);
                    controller.carRenderer.gameObject.SetActive(true);

                    mapManager.playerProfile.vehicles.Add(ownedCar);

                    controller.label.text = "Car " + signedValue;
                    break;
                //driver HP
                case EventResultType.DRIVER_HP:
                    CharacterInstance hpDriver = mapManager.playerProfile.characters.GetValues().RandomItem();
                    controller.driverRenderer.Render(hpDriver);
                    controller.driverRenderer.gameObject.SetActive(true);

                    // Same value handling as for a car, applied to a random owned character.
                    switch (value)
                    {
                        case "max":
                            hpDriver.FixOrHeal(uint.MaxValue);
                            controller.label.text = "MAX HP";
                            break;
                        case "min":
                        case "zero":
                            hpDriver.ApplyDamage(uint.MaxValue);
                            controller.label.text = "TAKEN OUT";
                            break;
                        default:
                            if (parsedValue < 0)
                            {
                                hpDriver.ApplyDamage((uint)Mathf.Abs(parsedValue));
                            }
                            else
                            {
                                hpDriver.FixOrHeal((uint)parsedValue);
                            }
                            controller.label.text = "HP " + signedValue;
                            break;
                    }
                    break;
                //driver XP
                case EventResultType.DRIVER_XP:
                    CharacterInstance xpDriver = mapManager.playerProfile.characters.GetValues().RandomItem();
                    controller.driverRenderer.Render(xpDriver);
                    controller.driverRenderer.gameObject.SetActive(true);

                    controller.label.text = "XP " + signedValue;
                    // The sum is taken as int and clamped at 0 before casting back, e.g. 10 XP
                    // with -25 gives 0.
                    xpDriver.Experience = (uint)Mathf.Max((int)xpDriver.Experience + parsedValue, 0);
                    break;
                //car complaint
                case EventResultType.CAR_COMPLAINT:
                    // Complaint and remark rows only show a random car or driver and a label; no
                    // profile field changes.
                    VehicleInstance complainedCar = mapManager.playerProfile.vehicles.GetValues().RandomItem();
                    controller.carRenderer.Render(complainedCar);
                    controller.carRenderer.gameObject.SetActive(true);

                    controller.label.text = "Complaint +1";
                    break;
                //driver complaint
                case EventResultType.DRIVER_COMPLAINT:
                    CharacterInstance complainedDriver = mapManager.playerProfile.characters.GetValues().RandomItem();
                    controller.driverRenderer.Render(complainedDriver);
                    controller.driverRenderer.gameObject.SetActive(true);

                    controller.label.text = "Complaint +1";
                    break;
                //driver remark
                case EventResultType.DRIVER_REMARK:
                    CharacterInstance remarkedDriver = mapManager.playerProfile.characters.GetValues().RandomItem();
                    controller.driverRenderer.Render(remarkedDriver);
                    controller.driverRenderer.gameObject.SetActive(true);

                    controller.label.text = "Remark +1";
                    break;
                //car giveaway
                case EventResultType.CAR:
                    VehicleInstance randomCarReward = gameDataProvider.GetRandomVehicle();
                    controller.carRenderer.Render(randomCarReward);
                    controller.carRenderer.gameObject.SetActive(true);
                    // Same effect as a new owned car, but the label is the car's name.
                    controller.label.text = randomCarReward.getName();

                    mapManager.playerProfile.vehicles.Add(randomCarReward);
                    break;
                //item giveaway
                case EventResultType.ITEM:
                    // Starts from GetRandomItemInstance(null); each named value below replaces it
                    // with a swag item, a part or an item of one type.
                    ItemInstance randomItem = gameDataProvider.GetRandomItemInstance(null);
                    switch (value)
                    {
                        case "swag":
                            randomItem = gameDataProvider.GetRandomItemInstanceSwag();
                            break;
                        case "hat":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.HAT);
                            break;
                        case "torso":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.TORSO);
                            break;
                        case "legs":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.LEGS);
                            break;
                        case "feet":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.FEET);
                            break;
                        case "hands":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.HANDS);
                            break;
                        case "class":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.CLASS);
                            break;
                        case "part":
                            randomItem = gameDataProvider.GetRandomItemInstancePart();
                            break;
                        case "engine":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.ENGINE);
                            break;
                        case "ornament":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.ORNAMENT);
                            break;
                        case "flair":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.FLAIR);
                            break;
                        case "tire":
                            randomItem = gameDataProvider.GetRandomItemInstanceForType(ItemType.TIRE);
                            break;
                        default:
                            // Any other value is looked up as an item core id.
                            ItemCore itemCore = gameDataProvider.GetItemCoreById(value);
                            randomItem = gameDataProvider.GetRandomItemInstance(itemCore);
                            break;
                    }

                    mapManager.playerProfile.items.Add(randomItem);
                    controller.itemRenderer.RenderItem(randomItem);
                    controller.itemRenderer.gameObject.SetActive(true);
                    controller.label.text = randomItem.getName();
                    break;
                //medkit
                case EventResultType.MEDKIT:
                    CharacterInstance medkitDriver = mapManager.playerProfile.characters.GetValues().RandomItem();
                    controller.driverRenderer.Render(medkitDriver);
                    // The driver is only shown on the row; the medkit count belongs to the
                    // profile.
                    controller.driverRenderer.gameObject.SetActive(true);
                    controller.label.text = "Medkits " + signedValue;

                    // Clamped at zero, as AddCurrency does for cash.
                    mapManager.playerProfile.ownedMedkits = (uint)Mathf.Max((int)mapManager.playerProfile.ownedMedkits + parsedValue, 0);
                    break;
                //repairkit
                case EventResultType.REPAIRKIT:
                    VehicleInstance repairKitCar = mapManager.playerProfile.vehicles.GetValues().RandomItem();
                    controller.carRenderer.Render(repairKitCar);
                    controller.carRenderer.gameObject.SetActive(true);
                    controller.label.text = "Repairkits " + signedValue;

                    // Clamped at zero like medkits; the random car is only shown on the row.
                    mapManager.playerProfile.ownedRepairKits = (uint)Mathf.Max((int)mapManager.playerProfile.ownedRepairKits + parsedValue, 0);
                    break;
                //race
                case EventResultType.RACE:
                    controller.racePin.gameObject.SetActive(true);
                    controller.label.text = "New Race!";

                    mapManager.AddRace();
                    break;
                //event
                case EventResultType.EVENT:
                    controller.eventPin.gameObject.SetActive(true);
                    controller.label.text = "New Event!";

                    mapManager.AddEvent();
                    break;
                //achievement
                case EventResultType.ACHIEVEMENT:
                    // An achievement reuses the race pin icon and changes no profile data.
                    controller.racePin.gameObject.SetActive(true);
                    controller.label.text = "Achievement!";
                    break;
                //shop car
                case EventResultType.SHOP_CAR:
                    VehicleInstance shopCar = gameDataProvider.GetRandomVehicle();
                    // Two random vehicles are added to the shop, but only this first one is shown
                    // on the row.
                    mapManager.playerProfile.shopVehicles.Add(shopCar);
                    controller.carRenderer.Render(shopCar);
                    controller.carRenderer.gameObject.SetActive(true);
                    controller.label.text = "New shop car!";

                    mapManager.playerProfile.shopVehicles.Add(gameDataProvider.GetRandomVehicle());
                    break;
                //shop driver
                case EventResultType.SHOP_DRIVER:
                    CharacterInstance shopDriver = gameDataProvider.GetRandomCharacter();
                    // One random character is added to the shop and shown on the row.
                    mapManager.playerProfile.shopCharacters.Add(shopDriver);
                    controller.driverRenderer.Render(shopDriver);
                    controller.driverRenderer.gameObject.SetActive(true);
                    controller.label.text = "New shop driver!";
                    break;
                // Types not listed here keep a spawned row with nothing activated and an unchanged
                // label.
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// Hides the popup and all three panels, then spends one map action on top of any turns a TIME
    /// reward already consumed.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);

        answer.gameObject.SetActive(false);
        question.gameObject.SetActive(false);
        fishing.gameObject.SetActive(false);

        mapManager.ConsumeActions(1);
    }

}
