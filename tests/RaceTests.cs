/*
 * Drives the Race scene in-process and checks loading, driving, lane changes, abilities, boxes,
 * rewards, crew remarks and both endings. Each test calls StartRace, which boots a fresh game to
 * the map, seeds Random and reaches the Race scene in one of two ways: it sets the profile's race
 * and crew and loads the scene directly, or it clicks a race marker and then the Race Manager
 * page's Start. The static properties re-find the current managers and read their private fields
 * by name through Wiring.Get on every access. The static crew field carries the crew from
 * StartRace to the assertions. Tests move time with Wait, key presses and Commands.Step, then read
 * results from scene objects by hierarchy path, from the profile in memory and from the save file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Race scene: each part of a race through the scene as the Race Manager page starts it, then the rules under them.</summary>
[Collection("Engine")]
public class RaceTests
{
    /// <summary>
    /// FindObjectOfType runs on every access, so after a scene load these resolve to the managers
    /// of the scene now running, not to ones from an earlier test.
    /// </summary>
    static GameManager Game => Object.FindObjectOfType<GameManager>();
    static RaceManager Race => Object.FindObjectOfType<RaceManager>();
    /// <summary>
    /// These read RaceManager's private fields by their exact names, so renaming a field there
    /// breaks every test that touches it.
    /// </summary>
    static VehicleController Car => Wiring.Get<VehicleController>(Race, "playerVehicle");
    static List<VehicleController> Rivals => Wiring.Get<List<VehicleController>>(Race, "npcVehicles");
    static List<AbilityController> Abilities => Wiring.Get<List<AbilityController>>(Race, "abilityControllers");
    static AbilityController Special => Wiring.Get<AbilityController>(Race, "abilityControllerSpecial");
    /// <summary>
    /// Set by every StartRace call: built here on the direct path, read back from RaceManager on
    /// the page path, so assertions compare against the crew the race really uses.
    /// </summary>
    static CharacterAndVehicleInstance crew;

    /// <summary>The map, then the profile's race and crew set as the page's start button sets them, then "Race";
    /// or through the page itself: a race marker, then its start button.</summary>
    static RaceManager StartRace(uint length = 20, int seed = 7, bool viaPage = false)
    {
        // ToMap begins with Play.Start, which gives a fresh engine and an empty saves folder, so
        // each race starts from the sample profile.
        Play.ToMap();
        // Reseeding after ToMap, which seeds 1, makes the Random draws made while the race loads
        // repeat for a given seed.
        Random.InitState(seed);
        var profile = Game.GetCurrentProfile();
        if (viaPage)
        {
            // Takes the first race marker that carries a race; its trackLength is set before the
            // clicks so the scene is built with the requested length.
            var marker = Play.Find("Map/Canvas/MapView/Markers").GetComponentsInChildren<MapMarker>()
                .First(m => m.type == MapMarkerType.RACE && m.raceInstance != null);
            marker.raceInstance.trackLength = length;
            Play.Run("click Map/Canvas/MapView/Markers/" + marker.name, "click Map/Canvas/Folder/Pages/RaceManager/Start");
            // On this path the page chooses the crew, so it is taken from RaceManager rather than
            // from the profile.
            crew = Wiring.Get<CharacterAndVehicleInstance>(Race, "characterAndCarInstance");
            Assert.Same(marker.raceInstance, Race.raceModel);
        }
        else
        {
            // Mirrors what the page's start button stores: race 0 with the given length and a crew
            // of the first three characters and the first vehicle, so the profile needs at least
            // three characters and one vehicle.
            profile.races[0].trackLength = length;
            profile.selectedRaceModel = profile.races[0];
            crew = profile.characterAndVehicleInstance = new CharacterAndVehicleInstance
            {
                driverInstance = profile.characters[0], shotgunInstance = profile.characters[1],
                supportInstance = profile.characters[2], vehicleInstance = profile.vehicles[0],
            };
            Object.FindObjectOfType<LoadingScreenManager>().LoadScene(GameScenes.RACE);
            Commands.Step();
        }
        // Both paths must end in the Race scene before any test reads the managers.
        Assert.Equal("Race", EngineHost.SceneName);
        return Race;
    }

    /// <summary>
    /// The null check comes first because Find returns null for a missing path; activeInHierarchy
    /// is also false when any parent is inactive.
    /// </summary>
    static bool Shown(string path) => Play.Find(path) != null && Play.Find(path).activeInHierarchy;
    /// <summary>
    /// Tests place a car just past this x to end the race without driving the whole track.
    /// </summary>
    static float FinishX => Wiring.Get<Vector3>(Race, "finishPosition").x;
    static string Trait(AbilityController c) => Wiring.Get<string>(c, "abilityTrait");
    /// <summary>
    /// Tests treat the enabled lightbulbOn image as the ability being ready: it goes off when used
    /// and back on after the cooldown.
    /// </summary>
    static bool LightOn(AbilityController c) => Wiring.Get<Image>(c, "lightbulbOn").enabled;
    static void Key(string key) => Play.Run("key " + key);
    /// <summary>
    /// Invariant culture keeps the number as "2.1", never "2,1", under a comma-decimal locale.
    /// </summary>
    static void Wait(float seconds) => Play.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

    static PlayerProfileModel Saved()
    {
        // Reads what was written to disk in this test's own saves folder, not the profile in
        // memory; entry 0 is the sample profile.
        using var file = File.OpenRead(Path.Combine(Play.SavesDir, "Saves.save"));
        return ((List<PlayerProfileModel>)new BinaryFormatter().Deserialize(file))[0];
    }

    /// <summary>A box of the template dropped on the player's lane where the car is.</summary>
    static GameObject DropBox(bool special)
    {
        // The box is parented to the car's lane and placed on the car. Every child, including
        // inactive ones because of the true argument, takes the car's layer so it meets the car on
        // that lane.
        var template = Wiring.Get<TrackTemplate>(Race, "trackTemplate");
        var box = Object.Instantiate(special ? template.specialBoxPrefab : template.boxPrefab, Car.transform.parent);
        box.transform.position = Car.transform.position;
        foreach (var t in box.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = Car.gameObject.layer;
        return box;
    }

    /// <summary>Runs until the end popup shows (or the time is up), pressing keys each half second.</summary>
    static void RunToEnd(float seconds, params string[] keys)
    {
        // t counts game seconds in steps of 0.5, so 120 seconds means at most 240 rounds of key
        // presses.
        for (float t = 0; t < seconds && !Shown("Canvas/End popup/Panel"); t += 0.5f)
        {
            foreach (var key in keys) Key(key);
            Wait(0.5f);
        }
    }

    [Fact]
    public void Loading_TakesTheChosenRaceAndCrewAndBuildsLanesTrackAndBar()
    {
        var race = StartRace(length: 40, viaPage: true);
        var profile = Game.GetCurrentProfile();
        // The crew's members must be entries of the profile's own lists, not copies.
        Assert.True(profile.vehicles.IndexOf(crew.vehicleInstance) >= 0 && profile.characters.IndexOf(crew.driverInstance) >= 0);
        // Starting the race clears the selection, both in memory and in the save file.
        Assert.Null(profile.selectedRaceModel);
        Assert.Null(profile.characterAndVehicleInstance);
        Assert.Null(Saved().selectedRaceModel);

        int lanes = race.raceModel.nrOfDrivers;
        Assert.Equal(4, lanes);
        // With 4 drivers the tracks are numbered 0 to 3, so no "Track: 4" may exist.
        Assert.Null(Play.Find("Race/Track: " + lanes));
        for (int i = 0; i < lanes; i++)
            Assert.Equal(40 + 16, Play.Find("Race/Track: " + i).GetComponentsInChildren<LineRenderer>().Length);
        Assert.NotNull(Play.Find("Race/Track: 3/Prop - Semafor"));
        Assert.NotNull(Play.Find("Race/Track: 3/Prop - Finish line crowd"));
        // (40 + 3) * 4.53 = 194.79, compared to 2 decimal places.
        Assert.Equal((40 + 3) * 4.53f, Wiring.Get<float>(race, "distanceOfTrack"), 2);
        Assert.NotEmpty(race.GetComponentsInChildren<Obstacle>(true));
        // For 4 lanes that is 16 * 56 * 4 = 3584 tire tracks, inactive ones included.
        Assert.Equal(16 * 56 * lanes, race.GetComponentsInChildren<TireTrackController>(true).Length);
        Assert.NotEmpty(race.GetComponentsInChildren<LightBeaconController>(true));
        Assert.True(race.GetComponentsInChildren<Transform>(true).Count(t => t.name.StartsWith("Prop - ")) > 2);

        var car = Play.Find<VehicleController>("Race/Track: 0/Vehicle on: 0 Player");
        Assert.True(car.isPlayer);
        Assert.Same(crew.vehicleInstance, car.GetComponent<EquipmentRenderer>().driverOrCarInstance);
        Assert.Equal(3, Rivals.Count);

        // Slots 1 to 4 hold spring jump, nitro, shield and fix in that order, each labelled with
        // its key number.
        string[] abilities = new[] { CoreTrait.CORE_ABILITY_SPRING_JUMP, CoreTrait.CORE_ABILITY_NITRO, CoreTrait.CORE_ABILITY_SHIELD, CoreTrait.CORE_ABILITY_FIX_VEHICLE }
            .Select(t => t.GetDescription()).ToArray();
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal((i + 1).ToString(), Play.Text("Canvas/Abilities/Ability " + (i + 1) + "/triggerKeyLabel"));
            Assert.Equal(abilities[i], Trait(Abilities[i]));
        }
        // The special slot starts empty: no trait and a hidden icon.
        Assert.Null(Trait(Special));
        Assert.False(Wiring.Get<Image>(Special, "icon").enabled);

        Assert.Equal(crew.driverInstance.RemainingHealth.ToString(), Play.Text("Canvas/Crew/Driver/HP"));
        Assert.Equal(crew.shotgunInstance.RemainingHealth.ToString(), Play.Text("Canvas/Crew/Shotgun/HP"));
        Assert.Equal(crew.supportInstance.RemainingHealth.ToString(), Play.Text("Canvas/Crew/Support/HP"));
        Assert.Same(crew.supportInstance, Play.Find<EquipmentRenderer>("Canvas/Crew/Support/Avatar").driverOrCarInstance);
    }

    [Fact]
    public void Driving_CarsAccelerateAndTheReadoutsFollow()
    {
        StartRace();
        Assert.False(Shown("Canvas/Traffic light"));
        // At the start at least one rival has nitro on; after 3 seconds none does, and every rival
        // is faster than the player, who is therefore fourth.
        Assert.Contains(Rivals, r => r.isNitroActivated);
        float startX = Car.transform.position.x;
        Wait(3);
        Assert.True(Car.currentSpeed > 3 && Car.transform.position.x > startX + 3);
        // The readout is about currentSpeed * 11.5, up to 2 below it: at speed 4 the label must be
        // 44 to 46.
        Assert.InRange(int.Parse(Play.Text("Canvas/Speed/Value")), Car.currentSpeed * 11.5f - 2, Car.currentSpeed * 11.5f);
        Assert.DoesNotContain(Rivals, r => r.isNitroActivated);
        Assert.All(Rivals, r => Assert.True(r.currentSpeed > Car.currentSpeed));
        Assert.Equal("4", Play.Text("Canvas/Progress/Position"));
        float fill = Play.Find<Image>("Canvas/Progress/Bar").fillAmount;
        Assert.InRange(fill, 0.5f, 0.99f);
        // The player's marker sits at 400 * (1 - fill), within 1: a fill of 0.75 puts it at x =
        // 100.
        Assert.Equal(400 * (1 - fill), Play.Find("Canvas/Progress/Markers/Player").GetComponent<RectTransform>().anchoredPosition.x, 1);
        Assert.Equal(4, Play.Find("Canvas/Progress/Markers").transform.childCount);
    }

    [Fact]
    public void Lanes_OneStepWithinTheLanesAndNotOntoAnOverlappedRival()
    {
        StartRace();
        // S on lane 0 has no lane below, so the car stays on lane 0.
        Key("S");
        Assert.Equal(0, Car.laneIndex);
        Key("W");
        Assert.Equal(0, Car.laneIndex); // the rival on lane 1 sits beside the car
        // Moving every rival 30 units ahead clears the side lane, so the next step up is allowed.
        foreach (var rival in Rivals) rival.transform.localPosition += new Vector3(30, 0);
        Key("UpArrow");
        Assert.Equal(1, Car.laneIndex);
        Assert.Same(Play.Find("Race/Track: 1").transform, Car.transform.parent);
        // The car is reparented to the new track and takes layer 11 on lane 1.
        Assert.Equal(11, Car.gameObject.layer);
        Key("T");
        Key("E");
        // From lane 1, T and E each step up once, reaching the top lane 3, where Q has nowhere to
        // go.
        Assert.Equal(3, Car.laneIndex);
        Key("Q");
        Assert.Equal(3, Car.laneIndex);
        Key("DownArrow");
        Key("G");
        // DownArrow and G each step down once, from lane 3 back to lane 1.
        Assert.Equal(1, Car.laneIndex);
        // Presses at the lane edges must not throw.
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Abilities_NitroShieldFixSpringsThenCoolDown()
    {
        StartRace(length: 60);
        var nitro = Abilities[1];
        Key("Alpha2");
        Assert.True(Car.isNitroActivated);
        // Nitro sets the speed to 20 at once; it runs out by 2.1 seconds.
        Assert.Equal(20, Car.currentSpeed);
        Wait(2.1f);
        Assert.False(Car.isNitroActivated);
        Assert.False(LightOn(nitro));
        // A press during the cooldown is ignored, while the bar shows the cooldown is only 20 to
        // 30 percent through.
        Key("Alpha2");
        Assert.False(Car.isNitroActivated);
        Assert.InRange(Wiring.Get<Image>(nitro, "progressBar").fillAmount, 0.2f, 0.3f);
        Wait(8);
        Assert.True(LightOn(nitro));
        Key("Alpha2");
        Assert.True(Car.isNitroActivated);

        // While the shield is up, an obstacle hit leaves the speed unchanged; the shield is gone
        // by 3.1 seconds.
        Key("Alpha3");
        Assert.True(Car.isShieldActivated);
        float speed = Car.currentSpeed;
        Car.HitObstacle();
        Assert.Equal(speed, Car.currentSpeed);
        Wait(3.1f);
        Assert.False(Car.isShieldActivated);

        var units = new CharacterOrVehicleInstance[] { crew.vehicleInstance, crew.driverInstance, crew.shotgunInstance, crew.supportInstance };
        // After 3 damage on the vehicle and each crew member, fix gives each of them exactly 1
        // back; a second press right away adds nothing.
        foreach (var unit in units) unit.ApplyDamage(3);
        var health = units.Select(u => u.RemainingHealth).ToArray();
        Key("Alpha4");
        Assert.Equal(health.Select(h => h + 1), units.Select(u => u.RemainingHealth));
        Key("Alpha4");
        Assert.Equal(health.Select(h => h + 1), units.Select(u => u.RemainingHealth));

        float y = Car.transform.position.y;
        Key("Alpha1");
        Wait(0.1f);
        // Spring jump lifts the car more than 0.5 units within 0.1 seconds.
        Assert.True(Car.transform.position.y > y + 0.5f);
    }

    [Fact]
    public void Boxes_BreakSlowAndLoadTheSpecialSlotThatRefreshesOnce()
    {
        StartRace();
        // Two seconds of driving give the car speed that a box hit can visibly cut.
        Wait(2);
        var box = DropBox(false);
        float speed = Car.currentSpeed;
        Commands.Step();
        // Unity's == reports a destroyed object as null even though the C# reference is not, so
        // this checks that the box broke on contact.
        Assert.True(box == null);
        Assert.True(Car.currentSpeed < speed - 1);

        Key("Alpha2");
        DropBox(true);
        Commands.Step();
        // Nitro is used first so its light is off; the special box fills the empty slot with
        // cooldown refresh.
        Assert.False(LightOn(Abilities[1]));
        Assert.Equal(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription(), Trait(Special));
        Assert.True(Wiring.Get<Image>(Special, "icon").enabled);
        // Space spends the special slot: nitro is ready again and the slot is empty.
        Key("Space");
        Assert.True(LightOn(Abilities[1]));
        Assert.Null(Trait(Special));
        Key("Alpha2");
        // With the slot empty, Space does nothing, so nitro stays on cooldown after its second
        // use.
        Key("Space");
        Commands.Step();
        Assert.False(LightOn(Abilities[1]));
    }

    [Fact]
    public void BoxRewards_ItemAtTwoAndCashOneOrTwoAtFivePercent()
    {
        var race = StartRace();
        // Reseeding after the load fixes the 2000 draws. Per the test name, the bounds leave room
        // around 40 items (2 percent of 2000) and around 150 cash (100 cash boxes paying 1 or 2).
        Random.InitState(3);
        for (int i = 0; i < 2000; i++) race.CollectNormalBox();
        var collected = race.raceModel.collectedRewards;
        Assert.InRange(collected.items.Count, 20, 65);
        Assert.InRange(collected.cash, 100, 210);
        Assert.All(collected.items, Assert.NotNull);
    }

    [Fact]
    public void Remarks_ACrewRemarkFromTheTableShowsForFourSeconds()
    {
        var race = StartRace();
        // The table is copied before barking so its size can be compared afterwards.
        var table = Assets.Load().GameData.ALL_CHARACTER_BARKS.ToList();
        race.DoDriverBark(BARK_TYPE.GOOD);
        var speaker = (CharacterInstance)Play.Find<EquipmentRenderer>("Canvas/Remark/Speaker").driverOrCarInstance;
        Assert.Contains(speaker, new[] { crew.driverInstance, crew.shotgunInstance, crew.supportInstance });
        Assert.True(Shown("Canvas/Remark"));
        string text = Play.Text("Canvas/Remark/Text");
        // The shown text must be a GOOD entry written for the speaker's unit type.
        Assert.Contains(table, e => e.text == text && e.type == BARK_TYPE.GOOD && e.unitType == speaker.unitType.GetDescription());
        Assert.Equal(table.Count, Assets.Load().GameData.ALL_CHARACTER_BARKS.Count);
        // A BAD bark while a remark is showing leaves the shown text unchanged.
        race.DoDriverBark(BARK_TYPE.BAD);
        Assert.Equal(text, Play.Text("Canvas/Remark/Text"));
        // Still shown at 3.8 seconds and gone by 4.1 seconds, which brackets four seconds.
        Wait(3.8f);
        Assert.True(Shown("Canvas/Remark"));
        Wait(0.3f);
        Assert.False(Shown("Canvas/Remark"));
    }

    [Fact]
    public void Finish_PlayerFirstWinsRaceAndCollectedRewards()
    {
        var race = StartRace();
        var rewards = race.raceModel.rewards;
        uint cash = Game.GetCurrentProfile().cash, infamy = Game.GetCurrentProfile().infamy;
        race.Collect(new CurrencyPackage { cash = 3 });
        // The wait gives the one-second lap time; collected is read after it because box pickups
        // can add to it.
        Wait(1);
        var collected = race.raceModel.collectedRewards;
        Car.transform.localPosition = new Vector3(FinishX + 0.01f, Car.transform.localPosition.y);
        Wait(0.1f);
        Assert.True(Shown("Canvas/End popup/Panel/Victory"));
        Assert.False(Shown("Canvas/End popup/Panel/Defeat"));
        // Victory credits the race rewards plus everything collected, e.g. 10 reward cash and 5
        // collected add 15.
        Assert.Equal(cash + (uint)(rewards.cash + collected.cash), Game.GetCurrentProfile().cash);
        Assert.Equal(infamy + (uint)rewards.infamy, Saved().infamy);
        Assert.Equal("+" + rewards.infamy, Play.Text("Canvas/End popup/Panel/Infamy"));
        Assert.Equal("+" + rewards.cash, Play.Text("Canvas/End popup/Panel/Race rewards/Cash"));
        Assert.Equal("+" + collected.cash, Play.Text("Canvas/End popup/Panel/Collected/Cash"));
        Assert.Equal("Lap time: 00:00:01", Play.Text("Canvas/End popup/Panel/Lap time"));
        Assert.Equal(rewards.items.Count + collected.items.Count, Play.Find("Canvas/End popup/Panel/Items").transform.childCount);
        // After the finish the car no longer moves.
        float x = Car.transform.position.x;
        Wait(1);
        Assert.Equal(x, Car.transform.position.x);
    }

    [Fact]
    public void Finish_ARivalFirstIsADefeatWithTheCollectedRewardsOnly()
    {
        var race = StartRace();
        uint cash = Game.GetCurrentProfile().cash, infamy = Game.GetCurrentProfile().infamy;
        race.Collect(new CurrencyPackage { cash = 2 });
        var rival = Rivals[2];
        // A rival past the finish line ends the race as a defeat.
        rival.transform.localPosition = new Vector3(FinishX + 0.01f, rival.transform.localPosition.y);
        Wait(0.1f);
        Assert.True(Shown("Canvas/End popup/Panel/Defeat"));
        Assert.False(Shown("Canvas/End popup/Panel/Victory"));
        // A defeat saves only the collected cash, which is at least the 2 added above, and leaves
        // infamy unchanged.
        Assert.Equal(cash + (uint)race.raceModel.collectedRewards.cash, Saved().cash);
        Assert.True(race.raceModel.collectedRewards.cash >= 2);
        Assert.Equal(infamy, Game.GetCurrentProfile().infamy);
    }

    [Fact]
    public void RunningTheSameRaceAgainCreditsOnlyWhatThatRunCollected()
    {
        var first = StartRace(viaPage: true);
        RaceInstance raced = first.raceModel;
        // The first run collects 500 and wins, so the race's collected rewards are large when the
        // second run starts.
        first.Collect(new CurrencyPackage { cash = 500 });
        Car.transform.localPosition = new Vector3(FinishX + 0.01f, Car.transform.localPosition.y);
        Wait(0.1f);
        Play.Run("click Canvas/End popup/Panel/Back to map");
        var marker = Play.Find("Map/Canvas/MapView/Markers").GetComponentsInChildren<MapMarker>().First(m => m.raceInstance == raced);
        uint cash = Game.GetCurrentProfile().cash;

        Play.Run("click Map/Canvas/MapView/Markers/" + marker.name, "click Map/Canvas/Folder/Pages/RaceManager/Start");
        Assert.Same(raced, Race.raceModel);
        Race.Collect(new CurrencyPackage { cash = 3 });
        Car.transform.localPosition = new Vector3(FinishX + 0.01f, Car.transform.localPosition.y);
        Wait(0.1f);

        int collected = raced.collectedRewards.cash;
        // If the first run's 500 were carried over, the total would be at least 503. The range 3
        // to 499 holds only the second run's own pickups.
        Assert.InRange(collected, 3, 499);
        Assert.Equal("+" + collected, Play.Text("Canvas/End popup/Panel/Collected/Cash"));
        Assert.Equal(cash + (uint)(raced.rewards.cash + collected), Game.GetCurrentProfile().cash);
    }

    [Fact]
    public void BackToMap_ShowsTheCreditedCash()
    {
        StartRace();
        // Exactly at FinishX, with no margin, the race still ends within 0.1 seconds.
        Car.transform.localPosition = new Vector3(FinishX, Car.transform.localPosition.y);
        Wait(0.1f);
        uint cash = Game.GetCurrentProfile().cash;
        Play.Run("click Canvas/End popup/Panel/Back to map");
        Assert.Equal("Map", EngineHost.SceneName);
        // The map HUD shows the cash as credited at the finish.
        Assert.Equal(cash.ToString(), Play.Text("Map/Canvas/HUD/Cash"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WholeRace_WithOrWithoutNitro_EndsOnThePopupWithTheRightSign(bool nitro)
    {
        StartRace(length: 40);
        // With nitro, Alpha2 and Space are pressed every half second, so nitro is spent again as
        // soon as it or the refresh allows.
        RunToEnd(120, nitro ? new[] { "Alpha2", "Space" } : new string[0]);
        Assert.True(Shown("Canvas/End popup/Panel"));
        // The winner is judged by the player's position against the finish line, and the popup
        // must show the matching result.
        bool playerFirst = Car.transform.localPosition.x >= FinishX;
        Assert.Equal(playerFirst, Shown("Canvas/End popup/Panel/Victory"));
        Assert.Equal(!playerFirst, Shown("Canvas/End popup/Panel/Defeat"));
        // Without nitro the player never finishes first.
        if (!nitro) Assert.False(playerFirst);
        Assert.Empty(EngineHost.Exceptions);
    }
}
