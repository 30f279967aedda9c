/*
 * Creates the Race scene's objects and prefabs and hands them to RaceManager,
 * RaceProgressionManager, EnvironmentTrain, RaceEndPopupManager and the EquipmentRenderers by
 * field name. Wiring.Set finds each field by reflection, so a name that matches no field throws
 * MissingFieldException. Objects made with Wiring.Prefab are recorded and filled by WireScene
 * after the builder runs, so their remaining empty fields are filled by type. Looks gives the same
 * equipment layout to the vehicle, the crew avatars, the remark speaker, the winner polaroid and
 * the item template.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the "Race" scene: RaceManager with the track template's prefabs, the vehicle prefab, the
/// camera, the parallax layer with its train, and the race UI (speed, progress, abilities, crew, remarks,
/// traffic light, end popup with the way back to the map). Wiring fills every field left unset here.
/// </summary>
public static class RaceScene
{
    /// <summary>
    /// Looks joins these with VehicleSlots into 13 slot names and sets the fields slot + "View" and
    /// slot + "Container", for example "wheelBack" gives wheelBackView and wheelBackContainer, so
    /// every entry must match such a pair on EquipmentRenderer.
    /// </summary>
    static readonly string[] CharacterSlots = { "head", "body", "hat", "torso", "hands", "legs", "feet" };
    static readonly string[] VehicleSlots = { "frame", "ornament", "flair", "engine", "wheelBack", "wheelFront" };

    public static void Build(Assets assets)
    {
        GameObject race = Wiring.Root("Race", typeof(RaceManager));
        RaceManager manager = race.GetComponent<RaceManager>();
        // Writes into the TrackTemplate that Assets supplies, along with the race's segment, skid
        // mark and beacon prefabs.
        BuildTrackPrefabs(assets.TrackTemplate, manager);

        // The vehicle: body, wheels, centre of mass, engine sound; its collider doubles as the lane blocker.
        GameObject car = Wiring.Prefab("Vehicle", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource),
            typeof(EquipmentRenderer), typeof(LaneSwitchBlocker), typeof(VehicleController));
        // Unlike the boxes, skid marks and train, this collider is not passed to Trigger, so it
        // stays solid.
        car.GetComponent<BoxCollider2D>().size = new Vector2(2f, 1.5f);
        // With ui false the slot views are SpriteRenderers, because the vehicle lives in the world
        // and not on the canvas.
        Looks(car, false);
        VehicleController vehicle = car.GetComponent<VehicleController>();
        vehicle.centerOfMass = Wiring.Child(car, "Center of mass").transform;
        // Sets the centre of mass 0.3 units below the vehicle's origin.
        vehicle.centerOfMass.localPosition = new Vector3(0, -0.3f);
        vehicle.wheelLefty = Wiring.Child(car, "Wheel left", typeof(SpriteRenderer));
        vehicle.wheelRight = Wiring.Child(car, "Wheel right", typeof(SpriteRenderer));
        vehicle.engineSounds = new SoundWithVariations { variations = new List<AudioClip> { Assets.Clip("engine") } };
        // Both the player's car and the rivals' car get this same vehicle prefab.
        Wiring.Set(manager, "prefabHoboCar", vehicle);
        Wiring.Set(manager, "prefabUrchinsCar", vehicle);
        Wiring.Set(manager, "hoboCarWreckagePrefab", Wiring.Prefab("Wreckage", typeof(SpriteRenderer)));
        // The field name is built by concatenation, so "nitro" sets nitroPrefab; each effect is a
        // separate one-sprite prefab.
        foreach (string effect in new[] { "refresh", "nitro", "jump", "shield", "repair" })
            Wiring.Set(manager, effect + "Prefab", Wiring.Prefab(effect, typeof(SpriteRenderer)));

        GameObject camera = Wiring.Root("Camera", typeof(Camera), typeof(SmoothCameraWithBumper));
        Wiring.Set(manager, "playerCamera", camera.GetComponent<SmoothCameraWithBumper>());
        // BuildParallax returns the root "Parallax" object, not the train layer.
        Wiring.Set(manager, "backgroundLayerContainer", BuildParallax());

        GameObject canvas = Wiring.Root("Canvas");
        GameObject speed = Wiring.Child(canvas, "Speed");
        Wiring.Set(manager, "speedGradientImage", Wiring.Child<Image>(speed, "Gauge"));
        Wiring.Set(manager, "speedValueText", Wiring.Child<Text>(speed, "Value"));

        // Progress: the bar, the player's marker and the rivals' markers beside it, the position.
        GameObject progress = Wiring.Child(canvas, "Progress", typeof(RaceProgressionManager));
        Image bar = Wiring.Child<Image>(progress, "Bar");
        // Sets the progress bar to 400 by 20 UI units.
        bar.rectTransform.sizeDelta = new Vector2(400, 20);
        GameObject markers = Wiring.Child(progress, "Markers", typeof(RectTransform));
        var progression = progress.GetComponent<RaceProgressionManager>();
        Wiring.Set(progression, "progressBar", bar);
        Wiring.Set(progression, "playerMarker", Wiring.Child(markers, "Player", typeof(RectTransform), typeof(Image)).transform);
        // The rival marker is a prefab rather than a child, so WireScene fills it later and the
        // progression manager receives its Image component.
        Wiring.Set(progression, "npcMarkerPrefab", Wiring.Prefab("Rival", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        Wiring.Set(progression, "playerPosition", Wiring.Child<Text>(progress, "Position"));
        Wiring.Set(manager, "raceProgressionManager", progression);

        // Abilities on keys 1 to 4, the special slot on space.
        GameObject abilities = Wiring.Child(canvas, "Abilities");
        var controllers = new List<AbilityController>();
        // The children are named "Ability 1" to "Ability 4", and the list order matches that
        // numbering.
        for (int i = 1; i <= 4; i++) controllers.Add(Wiring.Child<AbilityController>(abilities, "Ability " + i));
        Wiring.Set(manager, "abilityControllers", controllers);
        Wiring.Set(manager, "abilityControllerSpecial", Wiring.Child<AbilityController>(abilities, "Special"));

        GameObject crew = Wiring.Child(canvas, "Crew");
        // Each tuple pairs a RaceManager field with a child name, so miniAvatar0 is the "Driver"
        // child.
        foreach (var (field, name) in new[] { ("miniAvatar0", "Driver"), ("miniAvatar1", "Shotgun"), ("miniAvatar2", "Support") })
        {
            var mini = Wiring.Child<RaceDriverMiniAvatar>(crew, name);
            // ui true gives the avatar Image slot views, because it sits on the canvas.
            mini.equipmentRenderer = Looks(Wiring.Child(mini.gameObject, "Avatar"), true);
            mini.healthtext = Wiring.Child<Text>(mini.gameObject, "HP");
            Wiring.Set(manager, field, mini);
        }

        GameObject bark = Wiring.Child(canvas, "Remark");
        Wiring.Set(manager, "barkContainer", bark);
        Wiring.Set(manager, "avatar", Looks(Wiring.Child(bark, "Speaker"), true));
        Wiring.Set(manager, "barkText", Wiring.Child<Text>(bark, "Text"));

        // The countdown's behaviour reports the light's end, which starts the race.
        Animator light = Wiring.Child<Animator>(canvas, "Traffic light");
        light.behaviours.Add(ScriptableObject.CreateInstance<ControllerForFolderBehavior>());
        Wiring.Set(manager, "trafficLightCountdown", light);

        // The manager is passed in so the popup's button can call BackToMap on it.
        Wiring.Set(manager, "raceEndGamePopup", BuildEndPopup(canvas, manager));
    }

    /// <summary>The template's prefabs (they die with each engine reset) and the race's own ones.</summary>
    static void BuildTrackPrefabs(TrackTemplate template, RaceManager manager)
    {
        // The two box prefabs differ only in the isSpecial flag and in their names.
        template.boxPrefab = Box("Box", false);
        template.specialBoxPrefab = Box("Special box", true);
        template.spawnableStartPrefab = Wiring.Prefab("Start light", typeof(SpriteRenderer));
        template.spawnableFinishPrefab = Wiring.Prefab("Finish crowd", typeof(SpriteRenderer));
        template.spawnablePrefabsLastLayer = new List<GameObject> { Wiring.Prefab("Tree", typeof(SpriteRenderer)) };
        // Sets a chance of 0.1 for each of the last and front spawn layers.
        template.chanceToSpawnLastLayer = 0.1f;
        template.chanceToSpawnFrontLayer = 0.1f;

        GameObject segment = Wiring.Prefab("Segment", typeof(LineRenderer));
        // Gives the segment line the built-in "Sprites/Default" shader as its material.
        segment.GetComponent<LineRenderer>().material = new Material(Shader.Find("Sprites/Default"));
        Wiring.Set(manager, "trackSegmentRenderer", segment.GetComponent<LineRenderer>());

        GameObject skid = Wiring.Prefab("Skid mark", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TireTrackController));
        // The skid mark prefab starts with its sprite renderer disabled.
        skid.GetComponent<SpriteRenderer>().enabled = false;
        // A 0.3 by 0.3 trigger, smaller than the boxes' 0.5 by 0.5.
        Trigger(skid, new Vector2(0.3f, 0.3f));
        Wiring.Set(manager, "skidmarkPrefab", skid.GetComponent<TireTrackController>());
        Wiring.Set(manager, "lightBeaconPrefab", Wiring.Prefab("Beacon", typeof(SpriteRenderer), typeof(LightBeaconController)).GetComponent<LightBeaconController>());
    }

    /// <summary>A box that breaks on contact, with its lane's light beacon as a child.</summary>
    static GameObject Box(string name, bool special)
    {
        GameObject box = Wiring.Prefab(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Obstacle));
        Trigger(box, new Vector2(0.5f, 0.5f));
        Obstacle obstacle = box.GetComponent<Obstacle>();
        obstacle.isSpecial = special;
        // The debris prefab takes the box's name plus " debris", for example "Special box debris".
        obstacle.boxDebris = Wiring.Prefab(name + " debris", typeof(SpriteRenderer));
        // The beacon is a child only and is assigned to no field here.
        Wiring.Child(box, "Beacon", typeof(SpriteRenderer), typeof(LightBeaconController));
        return box;
    }

    /// <summary>
    /// Expects go to already carry a BoxCollider2D; without one GetComponent returns null and the
    /// next line throws.
    /// </summary>
    static void Trigger(GameObject go, Vector2 size)
    {
        var collider = go.GetComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = size;
    }

    /// <summary>The train layer: a track tiled to its width, the end mountain it enters and stops in.</summary>
    static GameObject BuildParallax()
    {
        GameObject parallax = Wiring.Root("Parallax");
        GameObject layer = Wiring.Child(parallax, "Train layer", typeof(EnvironmentTrain));
        SpriteRenderer track = Wiring.Child<SpriteRenderer>(layer, "Rails");
        // The rails get a blank 200 by 20 sprite.
        track.sprite = Assets.Blank("rails", 200, 20);
        GameObject mountain = Wiring.Child(layer, "End mountain");
        // The tunnel entrance is a 1 by 4 trigger at the mountain's origin; the tunnel end below
        // sits 6 units to its right with the same size.
        Trigger(Wiring.Child(mountain, "Tunnel", typeof(BoxCollider2D)), new Vector2(1, 4));
        GameObject inside = Wiring.Child(mountain, "Tunnel end", typeof(BoxCollider2D));
        inside.transform.localPosition = new Vector3(6, 0);
        Trigger(inside, new Vector2(1, 4));
        GameObject train = Wiring.Child(layer, "Train", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(EnvironmentTrainController));
        Trigger(train, new Vector2(3, 1));
        // A kinematic body, so physics forces do not move the train, and its collider is a
        // trigger.
        train.GetComponent<Rigidbody2D>().isKinematic = true;
        // The smoke particle child is assigned to no field.
        Wiring.Child(train, "Smoke", typeof(ParticleSystem));
        EnvironmentTrain environment = layer.GetComponent<EnvironmentTrain>();
        Wiring.Set(environment, "track", track);
        Wiring.Set(environment, "endMountain", mountain);
        Wiring.Set(environment, "train", train.GetComponent<EnvironmentTrainController>());
        return parallax;
    }

    /// <summary>The popup: its panel (the blur background) holds everything and shows at the race's end.</summary>
    static RaceEndPopupManager BuildEndPopup(GameObject canvas, RaceManager manager)
    {
        var popup = Wiring.Child<RaceEndPopupManager>(canvas, "End popup");
        GameObject panel = Wiring.Child(popup.gameObject, "Panel");
        // The panel starts inactive and holds all of the popup's content, so everything stays
        // hidden while it is off.
        panel.SetActive(false);
        Wiring.Set(popup, "blurBackground", panel);
        foreach (var (field, name) in new[] { ("victorySign", "Victory"), ("defeatSign", "Defeat") })
        {
            GameObject sign = Wiring.Child(panel, name);
            // Each sign's text reads its own child name, "Victory" or "Defeat".
            Wiring.Child<Text>(sign, "Text").text = name;
            // Both signs start inactive under the panel.
            sign.SetActive(false);
            Wiring.Set(popup, field, sign);
        }
        Wiring.Set(popup, "winnerPolaroid", Looks(Wiring.Child(panel, "Winner"), true));
        Wiring.Set(popup, "lapTimeDuration", Wiring.Child<Text>(panel, "Lap time"));
        Wiring.Set(popup, "gainedInfamy", Wiring.Child<Text>(panel, "Infamy"));
        // Prefix and currency are joined into eight fields, from gainedRaceRewardsCash to
        // collectedRewardsDucttape, and each gets a Text child of its group.
        foreach (var (prefix, name) in new[] { ("gainedRaceRewards", "Race rewards"), ("collectedRewards", "Collected") })
        {
            GameObject group = Wiring.Child(panel, name);
            foreach (string currency in new[] { "Cash", "Scrap", "Rubber", "Ducttape" })
                Wiring.Set(popup, prefix + currency, Wiring.Child<Text>(group, currency));
        }
        Wiring.Set(popup, "itemContainer", Wiring.Child(panel, "Items"));
        // The item template is a prefab, so its slot views and placeholders are built under it and
        // WireScene fills them later.
        Wiring.Set(popup, "itemTemplate", Looks(Wiring.Prefab("Item"), true));
        // Both the button's object name and its label are "Back to map".
        Wiring.Button(panel, "Back to map", manager.BackToMap, "Back to map");
        return popup;
    }

    /// <summary>An EquipmentRenderer whose slot views are images (UI) or sprites (world), each its own
    /// container; the placeholder images sit in an inactive child.</summary>
    static EquipmentRenderer Looks(GameObject go, bool ui)
    {
        // Reuses an EquipmentRenderer that is already present, as on the vehicle prefab, and
        // otherwise adds one.
        EquipmentRenderer renderer = go.GetComponent<EquipmentRenderer>() ?? go.AddComponent<EquipmentRenderer>();
        var slots = new List<string>(CharacterSlots);
        slots.AddRange(VehicleSlots);
        foreach (string slot in slots)
        {
            // The same view object fills both the View and the Container field of its slot, and it
            // starts inactive.
            GameObject view = Wiring.Child(go, slot, ui ? typeof(Image) : typeof(SpriteRenderer));
            view.SetActive(false);
            Wiring.Set(renderer, slot + "View", view);
            Wiring.Set(renderer, slot + "Container", view);
        }
        // The placeholders' parent is inactive, so the five dummy images under it stay hidden.
        GameObject dummies = Wiring.Child(go, "Placeholders");
        dummies.SetActive(false);
        foreach (string dummy in new[] { "dummyHead", "dummyBody", "dummyFrame", "dummyTireBack", "dummyTireFront" })
            Wiring.Set(renderer, dummy, Wiring.Child<Image>(dummies, dummy));
        // The name label is an active Text child, unlike the slot views.
        Wiring.Set(renderer, "textLabel", Wiring.Child<Text>(go, "Name"));
        return renderer;
    }
}
