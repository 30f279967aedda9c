/*
 * Builds and runs a side-scrolling race scene. Awake resolves the race and the player's team from
 * the current profile, or picks a random preview race when no GameManager exists, and it generates
 * NPC teams before calling Initialize. Initialize then builds, in a fixed order, the segment
 * layout, one lane per driver with its line renderers, colliders and vehicles, then obstacles,
 * props, parallax and ability UI, and starts the race after the traffic-light animation. While
 * IsRaceRunning is set, Update handles keys, lane switches and beacon visibility, and FixedUpdate
 * drives the HUD and checks for the finish. The lanes share the lists tracks, segments and
 * trackLayouts, which are indexed the same way: lane first, then segment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using System;
using UnityEngine.UI;
using UnityExtensionMethods;

/// <summary>
/// <para>
/// Testing aspects of 3D to 2D translation: <br/>
/// https://gamedev.stackexchange.com/a/42166 <br/>
/// https://gamedev.stackexchange.com/questions/42100/spawner-between-two-points <br/>
/// https://stackoverflow.com/a/837399/5165421 <br/>
/// 
/// 3D to 2D translation: <br/>
/// https://answers.unity.com/questions/1536932/how-can-i-translate-a-3d-line-to-a-2d-one.html?childToView=1536967#answer-1536967
/// </para>
/// </summary>
public class RaceManager : MonoBehaviour
{

    /// <summary>
    /// Physics layer of lane i is this value plus i, so lane 2 sits on layer 12; vehicles on
    /// different lanes can only collide with objects on their own lane's layer.
    /// </summary>
    const int COLLISION_LAYER_INDEX_START = 10;
    /// <summary>
    /// Sorting layer name prefix; lane 2 renders on the sorting layer named "Track 2", so these
    /// sorting layers must exist for every lane index.
    /// </summary>
    const string TRACK_RENDERER_PREFIX = "Track ";
    /// <summary>
    /// Number of intervals each segment's curve is sampled into; 20 gives 21 evenly spaced points
    /// per segment before the curve's keyframes are added.
    /// </summary>
    const int TRACK_SMOOTH_FACTOR = 20;

    /// <summary>
    /// Template cloned once per segment per lane to draw the road surface.
    /// </summary>
    [SerializeField] protected LineRenderer trackSegmentRenderer;

    [Header("Managers & Containers")]
    [SerializeField] protected GameDataProvider gameDataProvider;
    /// <summary>
    /// Given the player vehicle as its target in Initialize, once buildTrackLayers has created that
    /// vehicle.
    /// </summary>
    [SerializeField] protected SmoothCameraWithBumper playerCamera;

    [SerializeField] protected Image speedGradientImage;
    [SerializeField] protected Text speedValueText;

    /// <summary>
    /// Portrait that shows the driver at start and then whichever crew member is currently barking.
    /// </summary>
    [SerializeField] protected EquipmentRenderer avatar;
    [SerializeField] protected GameObject barkContainer;
    [SerializeField] protected Text barkText;

    [SerializeField] protected RaceEndPopupManager raceEndGamePopup;
    [SerializeField] protected RaceProgressionManager raceProgressionManager;

    [SerializeField] protected Animator trafficLightCountdown;

    [Header("Templates / Prefabs")]
    [SerializeField] protected VehicleController prefabHoboCar;
    [SerializeField] protected VehicleController prefabUrchinsCar;
    [SerializeField] protected GameObject hoboCarWreckagePrefab;
    [SerializeField] protected TireTrackController skidmarkPrefab;

    [SerializeField] protected LightBeaconController lightBeaconPrefab;
    [SerializeField] protected TrackTemplate trackTemplate;

    [Header("Ability Controllers")]
    [SerializeField] protected List<AbilityController> abilityControllers;
    [SerializeField] protected AbilityController abilityControllerSpecial;

    [Header("Mini avatars")]
    [SerializeField] protected RaceDriverMiniAvatar miniAvatar0;
    [SerializeField] protected RaceDriverMiniAvatar miniAvatar1;
    [SerializeField] protected RaceDriverMiniAvatar miniAvatar2;

    [Header("Parallax Layers")]
    [SerializeField] protected GameObject backgroundLayerContainer;

    [Header("Prefabs")]
    [SerializeField] protected GameObject refreshPrefab;
    [SerializeField] protected GameObject nitroPrefab;
    [SerializeField] protected GameObject jumpPrefab;
    [SerializeField] protected GameObject shieldPrefab;
    [SerializeField] protected GameObject repairPrefab;

    /// <summary>
    /// Race settings such as trackLength, nrOfDrivers and nrOfEnemies; collectedRewards accumulates
    /// everything passed to Collect.
    /// </summary>
    [NonSerialized] public RaceInstance raceModel;

    [NonSerialized] private CharacterAndVehicleInstance characterAndCarInstance;
    /// <summary>
    /// NPC teams in creation order; after the player's team, their positions in
    /// allDriverAndCarInstances decide which lane each one races on.
    /// </summary>
    [NonSerialized] private List<CharacterAndVehicleInstance> npcDriverAndCars;
    /// <summary>
    /// Player team at index 0 followed by the NPC teams; lane l is given entry l, so the player
    /// always starts on lane 0.
    /// </summary>
    [NonSerialized] private List<CharacterAndVehicleInstance> allDriverAndCarInstances;


    /// <summary>
    /// One layout per lane; all of them are copies of the same list, so segment i has the same
    /// shape on every lane.
    /// </summary>
    [NonSerialized] private List<List<TrackType>> trackLayouts = new List<List<TrackType>>();
    [NonSerialized] private List<GameObject> tracks = new List<GameObject>();
    /// <summary>
    /// segments[lane][segmentIndex] holds the line-renderer object of that piece, which is the
    /// parent of its skidmarks, beacons and obstacles.
    /// </summary>
    [NonSerialized] private List<List<GameObject>> segments = new List<List<GameObject>>();


    //The vehicle of the player
    [NonSerialized] private VehicleController playerVehicle;

    /// <summary>
    /// Gates Update, FixedUpdate and the random bark loop; set by startGame and cleared by endGame.
    /// </summary>
    [NonSerialized] private bool IsRaceRunning = false;
    /// <summary>
    /// Local positions within a lane of the start-line and finish-line segment origins; their x
    /// difference is the race distance.
    /// </summary>
    [NonSerialized] private Vector3 startPosition, finishPosition;
    /// <summary>
    /// x distance from start line to finish line; used both for progress fractions and for the
    /// widths of the parallax layers.
    /// </summary>
    [NonSerialized] private float distanceOfTrack;
    [NonSerialized] private float raceDuration = 0;
    [NonSerialized] private float bottomMostPoint = 0;

    [NonSerialized] private List<VehicleController> npcVehicles = new List<VehicleController>();
    [NonSerialized] private List<VehicleController> allVehicles = new List<VehicleController>();

    [NonSerialized] protected DriverBarkManager driverBarkManager;
    /// <summary>
    /// Edge points shared by every lane's EdgeCollider2D, built from all segments in order of
    /// increasing x.
    /// </summary>
    [NonSerialized] protected List<Vector2> colliderPoints;

    /// <summary>
    /// The index of the track that the player is currently on
    /// </summary>
    private int playerTrackIndex
        => playerVehicle.laneIndex;

    /// <summary>
    /// Works out which race and team to use, clears them from the profile, creates NPC teams and
    /// then builds the scene through Initialize.
    /// </summary>
    private void Awake()
    {

        speedValueText.text = "0";
        // Bark lines are looked up by bark type and by speaker unit type.
        driverBarkManager = new DriverBarkManager(gameDataProvider.ALL_CHARACTER_BARKS);
        barkContainer.SetActive(false);

        PlayerProfileModel playerProfile;
        var manager = FindObjectOfType<GameManager>();
        // Without a GameManager the scene runs as a preview: profile 0 is loaded and a random race
        // and random player team are used instead of the profile's selection.
        if (manager == null)
        {
            manager = new GameManager();
            manager.gameDataProvider = gameDataProvider;
            manager.Load();
            manager.SelectProfile(0);
            playerProfile = manager.GetCurrentProfile();
            //Loading preview race
            raceModel = this.gameDataProvider.GetRandomRace();
            characterAndCarInstance = this.gameDataProvider.GetRandomTeam(1, 1);
        }
        else
        {
            playerProfile = manager.GetCurrentProfile();
            raceModel = playerProfile.selectedRaceModel;
            // Resetting the rewards here means Collect and the end screen report only what was
            // picked up during this race.
            raceModel.collectedRewards = new CurrencyPackage();
            characterAndCarInstance = playerProfile.characterAndVehicleInstance;
        }

        //so we don't save next time
        playerProfile.selectedRaceModel = null;
        playerProfile.characterAndVehicleInstance = null;
        manager.Save();


        List<ItemCore> availableFrames = new List<ItemCore>();
        availableFrames.Add(gameDataProvider.GetItemCoreById("van"));
        availableFrames.Add(gameDataProvider.GetItemCoreById("rickshaw"));
        availableFrames.Add(gameDataProvider.GetItemCoreById("shoppingCart"));
        availableFrames.Shuffle();

        int frameIndex = -1;
        // The player's frame variation decides the colour given to every NPC frame below.
        var mainPlayerFrame = characterAndCarInstance.vehicleInstance.GetItemFromSlot(EquipmentSlot.FRAME);

        npcDriverAndCars = new List<CharacterAndVehicleInstance>();
        for (int i = 0; i < raceModel.nrOfEnemies; i++)
        {
            // frameIndex starts at -1, so Repeat yields 0, 1, 2, 0, ... and NPC i gets frame
            // availableFrames[i % 3] from the shuffled list; for example, five enemies get frames
            // 0, 1, 2, 0, 1.
            frameIndex = (int)Mathf.Repeat(frameIndex + 1, availableFrames.Count);
            var npcCharAndCar = gameDataProvider.GetRandomTeam(0, 0);
            var npcFrame = gameDataProvider.GetRandomItemInstance(availableFrames[frameIndex]);
            npcCharAndCar.vehicleInstance.EquipItem(npcFrame);

            // NPCs are painted red unless the player's frame is red, in which case they become
            // yellow, so an NPC never takes the red variation when the player has it.
            if (mainPlayerFrame.variation == "red")
                npcFrame.variation = "yellow";
            else
                npcFrame.variation = "red";


            npcDriverAndCars.Add(npcCharAndCar);
        }

        // The order matters: buildTrackLayers pairs lane l with entry l, and the reference
        // comparison against characterAndCarInstance marks which entry is the player.
        allDriverAndCarInstances = new List<CharacterAndVehicleInstance>();
        allDriverAndCarInstances.Add(characterAndCarInstance);
        allDriverAndCarInstances.AddRange(npcDriverAndCars);

        Initialize();
    }

    /// <summary>
    /// Shows the bark bubble for four seconds; DoDriverBark will not start a new one while the
    /// bubble is still active.
    /// </summary>
    private IEnumerator DisplayDriverBark()
    {
        barkContainer.SetActive(true);
        yield return new WaitForSeconds(4f);
        barkContainer.SetActive(false);
    }

    /// <summary>
    /// "Start" Game
    /// </summary>
    private void Initialize()
    {
        // Order is required: layers need the layouts; obstacles and props need the segments;
        // parallax needs distanceOfTrack; and the camera needs playerVehicle, which
        // buildTrackLayers assigns.
        buildTrackLayout();
        buildTrackLayers();
        buildObstacles();
        buildTrackProps();
        buildParallaxLayers();
        InitiateTheUI();

        playerCamera.target = playerVehicle.transform;

        avatar.Render(this.characterAndCarInstance.driverInstance);
        miniAvatar0.equipmentRenderer.Render(this.characterAndCarInstance.driverInstance);
        miniAvatar1.equipmentRenderer.Render(this.characterAndCarInstance.shotgunInstance);
        miniAvatar2.equipmentRenderer.Render(this.characterAndCarInstance.supportInstance);

        // If the countdown animator has the finishing behaviour, the race starts when its
        // animation ends; without it the race starts immediately.
        var behaviour = trafficLightCountdown.GetBehaviour<ControllerForFolderBehavior>();
        if (behaviour)
        {
            behaviour.OnAnimationFinished = () =>
            {
                trafficLightCountdown.gameObject.SetActive(false);
                startGame();
            };
            trafficLightCountdown.SetTrigger("Start");
        }
        else
        {
            startGame();
        }
    }

    /// <summary>
    /// Decorates each lane with random props and gives only the last lane the start-line and
    /// finish-line props, then reapplies sorting layers so that the new renderers join that lane's
    /// layer.
    /// </summary>
    private void buildTrackProps()
    {
        for (int i = 0; i < tracks.Count; i++)
        {
            GameObject lane = tracks[i];
            // The last lane has the highest index, so it sits highest and furthest back (z = 5 per
            // lane); it gets the prefab props while the nearer lanes get plain sprites.
            bool lastTrack = (i == tracks.Count - 1);
            for (int j = 0; j < trackLayouts[i].Count; j++)
            {
                TrackType tType = trackLayouts[i][j];

                if (lastTrack)
                {
                    switch (tType)
                    {
                        case TrackType.START_LINE:
                            var startLine = Instantiate(trackTemplate.spawnableStartPrefab);
                            startLine.name = "Prop - Semafor";
                            // Sorting order drops by the segment index plus 1100, so segment 0
                            // renders at -1100 and segment 20 at -1120; props further along the
                            // track are drawn behind the ones before them.
                            startLine.GetComponent<Renderer>().sortingOrder -= j + 1100;
                            startLine.transform.parent = lane.transform;
                            startLine.transform.localPosition = segments[i][j].transform.localPosition + new Vector3(0, 1);
                            break;

                        case TrackType.FINISH_LINE:
                            var finishLine = Instantiate(trackTemplate.spawnableFinishPrefab);
                            finishLine.name = "Prop - Finish line crowd";
                            finishLine.GetComponent<Renderer>().sortingOrder -= j + 1100;
                            finishLine.transform.parent = lane.transform;
                            finishLine.transform.localPosition = segments[i][j].transform.localPosition + new Vector3(4, 2);
                            break;
                    }
                }

                // Props are only placed after the first 11 segments and before trackLength - 10;
                // this index counts the 8 segments before the middle part too, so the last props
                // stop 19 segments before the finish line.
                if (j > 10 && j < raceModel.trackLength - 10)
                    if (UnityEngine.Random.value <= (lastTrack ? trackTemplate.chanceToSpawnLastLayer : trackTemplate.chanceToSpawnFrontLayer))
                    {
                        // The prop is placed at a random x along this segment's curve, at the
                        // curve's height there, so it sits on the road surface.
                        var segmentCurve = trackTemplate.GetCurveFromTrackType(tType);

                        GameObject spawn = null;
                        if (lastTrack)
                        {
                            spawn = Instantiate(trackTemplate.spawnablePrefabsLastLayer.RandomItem());
                        }
                        else
                        {
                            // Front lanes get a bare GameObject with a SpriteRenderer and a random
                            // sprite, flipped horizontally half of the time.
                            spawn = new GameObject();

                            var sr = spawn.AddComponent<SpriteRenderer>();
                            sr.sprite = trackTemplate.spawnablePrefabsFrontLayers.RandomItem();
                            sr.flipX = UnityEngine.Random.value <= 0.5f;
                        }

                        spawn.name = "Prop - " + i + " - " + j;
                        spawn.GetComponent<Renderer>().sortingOrder -= j + 1100;

                        float xOfCurve = UnityEngine.Random.value;
                        float yOfCurve = segmentCurve.curve.Evaluate(xOfCurve);

                        spawn.transform.parent = lane.transform;
                        spawn.transform.localPosition = segments[i][j].transform.localPosition;
                        spawn.transform.localPosition += (Vector3)GetPointRelativeToCurve(xOfCurve, yOfCurve);
                    }
            }

            //Fixing layer orders
            SetSpriteRendererLayerOnAll(lane, i);
        }
    }

    /// <summary>
    /// Samples the curve at time and converts the result to local units; callers pass time in
    /// [0,1].
    /// </summary>
    private Vector2 GetPointRelativeToCurve(AnimationCurve curve, float time)
    {
        return GetPointRelativeToCurve(time, curve.Evaluate(time));
    }

    /// <summary>
    /// X and Y on the curve -> X and Y in unit space (based on the texture dimentions and the track height ratio)
    ///  xScale should be in [0,1]
    ///  yScale should be in [0,1]
    /// </summary>
    private Vector2 GetPointRelativeToCurve(float xScale, float yScale)
    {
        // Scales normalized curve coordinates by the segment height and by the width of the first
        // normal texture; for example, width 4 and height 2 turn (0.5, 0.25) into (2, 0.5).
        float height = trackTemplate.trackSegmentHeight;
        float width = trackTemplate.trackNormalTextures[0].bounds.size.x;
        return new Vector2(xScale * width, yScale * height);
    }

    /// <summary>
    /// Stretches each background layer to the track distance and moves the container down to
    /// bottomMostPoint.
    /// </summary>
    private void buildParallaxLayers()
    {
        var layers = backgroundLayerContainer.GetComponentsInChildren<EnvironmentStretcheableProp>();
        foreach (var layer in layers)
        {
            // Dividing by the layer's x scale keeps the world width equal to the track distance;
            // with a distance of 100 and a scale of 2, the layer is given 50 units.
            layer.SetWidthInUnits(distanceOfTrack / layer.transform.localScale.x);
        }

        var containerPosition = backgroundLayerContainer.transform.position.Clone();
        containerPosition.y = bottomMostPoint;
        backgroundLayerContainer.transform.position = containerPosition;
    }

    /// <summary>
    /// Sets up the progression bar for the NPC count and assigns abilities to the numbered
    /// controllers and to the Space-bar special controller.
    /// </summary>
    private void InitiateTheUI()
    {
        raceProgressionManager.Initialize(npcDriverAndCars.Count);

        TraitSet driverTraits = characterAndCarInstance.driverInstance.GetCombinedTraits();
        TraitSet shotgunTraits = characterAndCarInstance.shotgunInstance == null ? new TraitSet() : characterAndCarInstance.shotgunInstance.GetCombinedTraits();
        TraitSet supportTraits = characterAndCarInstance.supportInstance == null ? new TraitSet() : characterAndCarInstance.supportInstance.GetCombinedTraits();

        // Each crew member's traits are narrowed twice by the data provider, first with a boolean
        // filter and then to the vehicle slot that member occupies, before the three sets are
        // added together.
        driverTraits = gameDataProvider.FilterTraitsBy(driverTraits, true);
        driverTraits = gameDataProvider.FilterTraitsBy(driverTraits, VehicleSlot.WHEELS);

        shotgunTraits = gameDataProvider.FilterTraitsBy(shotgunTraits, true);
        shotgunTraits = gameDataProvider.FilterTraitsBy(shotgunTraits, VehicleSlot.SHOTGUN);

        supportTraits = gameDataProvider.FilterTraitsBy(supportTraits, true);
        supportTraits = gameDataProvider.FilterTraitsBy(supportTraits, VehicleSlot.SUPPORT);

        var chanceTraits = driverTraits + shotgunTraits + supportTraits;

        TraitSet frameTraits = characterAndCarInstance.vehicleInstance.GetCombinedTraits();
        frameTraits = gameDataProvider.FilterTraitsBy(frameTraits, true);
        frameTraits = gameDataProvider.FilterTraitsByAbilities(frameTraits);
        frameTraits = gameDataProvider.FilterTraitsBy(frameTraits, 1);

        // The summed crew traits are combined with the vehicle's ability traits through
        // TraitSet.Min.
        var combinedAbilities = chanceTraits.Min(frameTraits);

        var traitsFromMin = combinedAbilities.GetKeys();

        // The controllers receive this fixed list of four abilities in this order: spring jump,
        // nitro, shield and fix vehicle.
        traitsFromMin = new List<string>() {
            CoreTrait.CORE_ABILITY_SPRING_JUMP.GetDescription(),
            CoreTrait.CORE_ABILITY_NITRO.GetDescription(),
            CoreTrait.CORE_ABILITY_SHIELD.GetDescription(),
            CoreTrait.CORE_ABILITY_FIX_VEHICLE.GetDescription()
        };


        // Controller i is bound to the key Alpha1 + i, so the first four use keys 1 to 4; any
        // controller beyond the list is initiated with no ability.
        for (int i = 0; i < abilityControllers.Count; i++)
        {
            var controller = abilityControllers[i];
            if (i < traitsFromMin.Count)
            {
                var descr = traitsFromMin[i];
                controller.Initiate(i + 1, KeyCode.Alpha1 + i, descr, false);
            }
            else
            {
                controller.Initiate();
            }
        }

        // The special slot uses Space and starts without an ability; CollectSpecial gives it one
        // later.
        abilityControllerSpecial.Initiate("_", KeyCode.Space, null, true);
    }

    /// <summary>
    /// Randomizes the Layout of a single track
    /// </summary>
    private void buildTrackLayout()
    {
        // Layout is 5 flat, start line, 2 flat, trackLength random pieces, finish line, then 7
        // flat; with trackLength 30 that is 46 segments, with the start at index 5 and the finish
        // at index 38.
        List<TrackType> layout = new List<TrackType>();

        //Margins in the start
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);

        layout.Add(TrackType.START_LINE);

        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);

        //Middle part, some corners
        for (uint i = 0; i < raceModel.trackLength; i++)
        {
            layout.Add(trackTemplate.getRandomSegmentType());
        }

        layout.Add(TrackType.FINISH_LINE);

        //Margins in the end
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);

        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);
        layout.Add(TrackType.FLAT);

        // One independent copy per driver, so trackLayouts has nrOfDrivers entries that are all
        // equal.
        for (int i = 0; i < raceModel.nrOfDrivers; i++)
        {
            trackLayouts.Add(layout.Clone());
        }

    }

    /// <summary>
    /// Adds obstacles and lights to the track
    /// </summary>
    private void buildObstacles()
    {
        // Each segment on each lane gets up to three box attempts, at curve positions 0, 1/3 and
        // 2/3 of its length.
        int obstaclesPerSegment = 3;
        for (int i = 0; i < segments[0].Count; i++)
        {

            // The shape is read from lane 0's layout; this matches every lane because all layouts
            // are copies of the same list.
            var curve = trackTemplate.GetCurveFromTrackType(trackLayouts[0][i]);

            //Each track
            for (int j = 0; j < tracks.Count; j++)
            {

                var track = tracks[j];
                var segment = segments[j][i];

                int nrObstacles = UnityEngine.Random.Range(0, obstaclesPerSegment + 1);
                for (float k = 0; k < obstaclesPerSegment; k++)
                {
                    // Each attempt spawns a box with probability chanceForBox; the box is special
                    // when a second roll is at or below chanceForSpecialBox.
                    if (UnityEngine.Random.value < trackTemplate.chanceForBox)
                    {
                        var prefab = default(GameObject);
                        if (UnityEngine.Random.value > trackTemplate.chanceForSpecialBox)
                            prefab = trackTemplate.boxPrefab;
                        else
                            prefab = trackTemplate.specialBoxPrefab;

                        var whereOnCurve = GetPointRelativeToCurve(curve.curve, k / obstaclesPerSegment);

                        var obstacleObj = Instantiate(prefab, segment.transform);
                        obstacleObj.transform.localPosition = whereOnCurve;
                        // The search includes inactive children, so a beacon that is disabled in
                        // the prefab is still found and tagged with its lane.
                        var beacon = obstacleObj.GetComponentInChildren<LightBeaconController>(true);

                        //assigning light beacons to the row
                        beacon.laneIndex = j;

                    }
                }
            }
        }
        //Fixing layer orders, layers that were built BEFORE the obstacles shall be the last to appear
        for (int i = 0; i < tracks.Count; i++)
        {
            // Obstacles were added after the lanes got their layers, so both the sorting and the
            // physics layers are reapplied to every lane's children.
            SetSpriteRendererLayerOnAll(tracks[i], i);
            SetLayerOnAll(tracks[i], i);
        }
    }

    /// <summary>
    /// Starting after the start line on each inner lane, steps forward in gaps of 10 to 19 segments
    /// plus 1 or 2 more, and stops once the count or the layout's end is reached.
    /// </summary>
    private void buildTrackBarriers()
    {
        int nrOfBarriers = trackLayouts[1].Count;
        for (int i = 1; i < tracks.Count - 1; i++)
        {
            int n = nrOfBarriers;
            int side = trackLayouts[i].IndexOf(TrackType.START_LINE);

            while (n > 0)
            {
                int distanceBetween = UnityEngine.Random.Range(10, 20);

                side += distanceBetween;
                n -= distanceBetween;

                int sizeOfBarrier = 1 + UnityEngine.Random.Range(0, 2);

                for (; sizeOfBarrier > 0; sizeOfBarrier--)
                {
                    if (side >= trackLayouts[1].Count)
                    {
                        n = 0;
                        break;
                    }

                    side++;
                }

                n -= sizeOfBarrier;
            }
        }
    }

    /// <summary>
    /// Instantiates lanes, creates boundaries and vehicles
    /// </summary>
    private void buildTrackLayers()
    {
        // Builds the lanes, lays the segments end to end on every lane, records the start and
        // finish positions, and then adds a collider and a vehicle to each lane.
        colliderPoints = new List<Vector2>();

        for (int i = 0; i < raceModel.nrOfDrivers; i++)
        {
            GameObject lane = new GameObject("Track: " + i);
            lane.transform.parent = transform;
            // Lane i is offset by i times layerSpacing in y and by 5*i in z, so later lanes sit
            // higher and further back.
            lane.transform.localPosition = i * new Vector3(0, trackTemplate.layerSpacing, 5);
            tracks.Add(lane);

            this.segments.Add(new List<GameObject>());
        }

        Vector3 startingPoint = default;

        var layout = trackLayouts[0];

        // Segment indices where startPosition and finishPosition are recorded while the pieces are
        // laid out.
        int startLine = layout.IndexOf(TrackType.START_LINE);
        int finishLine = layout.IndexOf(TrackType.FINISH_LINE);

        for (int i = 0; i < layout.Count; i++)
        {
            TrackType tType = layout[i];
            var textures = trackTemplate.GetTexturesFromTrackType(tType);
            // Shuffled per segment; each lane then takes the next texture in turn, so lane l uses
            // textures[l % count].
            textures.Shuffle();

            int textureIndex = -1;

            var trackCurve = trackTemplate.GetCurveFromTrackType(tType);

            List<Vector3> points = new List<Vector3>();

            //This calculation is just to make the curve "smooth"
            for (float j = 0; j <= TRACK_SMOOTH_FACTOR; j++)
            {
                float xScale = j / TRACK_SMOOTH_FACTOR;
                float yScale = trackCurve.curve.Evaluate(xScale);

                points.Add(GetPointRelativeToCurve(xScale, yScale));
            }

            //We also want the keyframe of the curve
            foreach (var keyFrame in trackCurve.curve.keys)
            {
                // Keyframe times are normalized by the last key's time so they fall in [0,1] like
                // the sampled points; this keeps the curve's exact corners in the shape.
                float xScale = keyFrame.time / trackCurve.curve.keys.Last().time;
                float yScale = trackCurve.curve.Evaluate(xScale);

                points.Add(GetPointRelativeToCurve(xScale, yScale));
            }

            //We need to order the points by x to create valid collider shape
            points.Sort((a, b) => { return a.x < b.x ? -1 : 1; });

            //Add all the points from the previously spawned lanes
            colliderPoints.AddRange(points.AddToAll(startingPoint - points.First()).ToArray().ToVector2());

            //We need to calculate the length of this piece, so we can fit the texture and not seem stretched
            float length = 0;
            // Polyline length of the sampled points; this sets the texture tiling so that longer
            // or steeper pieces repeat the texture more often.
            for (int j = 0; j < (points.Count - 1); j++)
            {
                length += Vector3.Distance(points[j], points[j + 1]);
            }

            // Start and finish positions are the origin of the matching segment, taken before the
            // piece is placed.
            if (startLine == i)
            {
                startPosition = startingPoint.Clone();
            }
            else if (finishLine == i)
            {
                finishPosition = startingPoint.Clone();
            }

            //Spawn some 3D for all layers
            LineRenderer trackPiece = null;
            for (int l = 0; l < tracks.Count; l++)
            {
                GameObject lane = tracks[l];

                trackPiece = Instantiate(trackSegmentRenderer, lane.transform);
                trackPiece.transform.localPosition = startingPoint - points.First();

                // Increments per lane, cycling through the shuffled textures.
                textureIndex = (int)Mathf.Repeat(textureIndex + 1, textures.Count);
                trackPiece.positionCount = points.Count;
                trackPiece.SetPositions(points.ToArray());
                trackPiece.material.mainTexture = textures[textureIndex].texture;

                // Tiling in x is the piece length divided by a fixed constant; the y scale of -1
                // flips the texture vertically.
                trackPiece.material.mainTextureScale = new Vector2(length / 4.53f, -1);

                segments[l].Add(trackPiece.gameObject);

                #region spawning skidmarks
                //spawning skidmarks
                for (float j = 0; j <= 15; j += 1)
                {
                    var mark = Instantiate(skidmarkPrefab, trackPiece.transform);
                    mark.GetComponent<SpriteRenderer>().sortingOrder = -200;
                    mark.transform.localPosition = GetPointRelativeToCurve(trackCurve.curve, j / 15);
                }
                #endregion

                // Three consumable beacons per piece, at 0, 1/3 and 2/3 along the curve; Update
                // destroys them once the player has passed them.
                for (float j = 0; j < 3; j++)
                {
                    var beacon = Instantiate(lightBeaconPrefab, trackPiece.transform);
                    beacon.laneIndex = l;
                    beacon.isConsumable = true;
                    beacon.transform.localPosition = GetPointRelativeToCurve(trackCurve.curve, j / 3);
                }
            }

            //Now, where will we spawn the next segment?
            //At the end of this one..
            startingPoint = trackPiece.transform.localPosition + points.Last();
        }

        // Only the x distance counts; a negative value would mean the finish lies before the
        // start.
        distanceOfTrack = (finishPosition - startPosition).x;

        //Remove all the duplicates, since all tracks share the same points
        colliderPoints = colliderPoints.Distinct().ToList();

        //Place 2D colliders
        for (int l = 0; l < tracks.Count; l++)
        {
            GameObject lane = tracks[l];

            // Every lane gets the same edge shape in its own local space, so the lane offsets in y
            // and z move the whole road.
            var edgeCollider = lane.AddComponent<EdgeCollider2D>();
            edgeCollider.points = colliderPoints.ToArray();

            var driverAndCarInstance = allDriverAndCarInstances[l];
            bool IsPlayer = driverAndCarInstance == characterAndCarInstance;

            // NPCs get an acceleration multiplier from 1.05 to 1.1; the player always gets 1.
            var randomAcceleration = 1 + UnityEngine.Random.Range(0.05f, 0.1f);

            var vehicle = Instantiate(prefabHoboCar, lane.transform);
            vehicle.Initialize(this, driverAndCarInstance, IsPlayer, IsPlayer ? 1 : randomAcceleration);
            // Vehicles start one unit ahead of and one unit above the start-line segment origin.
            vehicle.transform.localPosition = startPosition + new Vector3(1, 1);
            vehicle.laneIndex = l;

            if (driverAndCarInstance == characterAndCarInstance)
            {
                this.playerVehicle = vehicle;
                playerVehicle.gameObject.AddComponent<AudioListener>();
            }
            else
            {
                this.npcVehicles.Add(vehicle);

                //set natural blockers on the NPC's own lane
                var blocker = vehicle.gameObject.GetComponent<LaneSwitchBlocker>();
                blocker.fromLaneIndex = l;
                blocker.toLaneIndex = l;
            }

            allVehicles.Add(vehicle);
            SetSpriteRendererLayerOnAll(vehicle.gameObject, l);
            // Applied to the whole lane, so the segments, the collider and the vehicle all end up
            // on the lane's physics layer.
            SetLayerOnAll(lane, l);
        }
    }


    /// <summary>
    /// Rolls independent rewards: a 2% chance of a random item and a 5% chance of 1 or 2 cash (the
    /// upper bound of the int Range is excluded); the player vehicle then takes the hit, and there
    /// is a 10% chance of a bark.
    /// </summary>
    public void CollectNormalBox()
    {
        CurrencyPackage rewards = new CurrencyPackage();
        if (UnityEngine.Random.value <= 0.02f)
        {
            rewards.items.Add(gameDataProvider.GetRandomItemInstance());
        }
        if (UnityEngine.Random.value <= 0.05f)
        {
            rewards.cash += UnityEngine.Random.Range(1, 3);
        }

        Collect(rewards);
        playerVehicle.HitObstacle();

        if (UnityEngine.Random.value <= 0.1f)
            DoDriverBark(BARK_TYPE.BOX);
    }

    public void CollectSpecial()
    {
        // Gives the Space-bar special slot the cooldown-refresh ability and replaces whatever
        // ability it held.
        abilityControllerSpecial.SetAbilityTrait(CoreTrait.CORE_COOLDOWN_REFRESH.GetDescription());

        if (UnityEngine.Random.value <= 0.1f)
            DoDriverBark(BARK_TYPE.BOX_SPECIAL);
    }

    /// <summary>
    /// Per-frame input and beacon handling; nothing happens before startGame or after endGame.
    /// </summary>
    private void Update()
    {
        if (!IsRaceRunning)
            return;

        if (Input.GetKeyDown(this.abilityControllerSpecial.triggerKey))
            this.abilityControllerSpecial.Trigger();

        for (int i = 0; i < abilityControllers.Count; i++)
        {
            AbilityController controller = abilityControllers[i];
            if (Input.GetKeyDown(controller.triggerKey))
                controller.Trigger();
        }

        // Any of Q through T or Up moves the player one lane up (higher index), and any of A
        // through G or Down moves one lane down; if keys for both are pressed in the same frame,
        // up wins.
        if (AnyInputs(KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.UpArrow))
        {
            SwitchLane(1);
        }
        else if (AnyInputs(KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.F, KeyCode.G, KeyCode.DownArrow))
        {
            SwitchLane(-1);
        }

        // Includes inactive beacons, so a beacon hidden for another lane can still be shown when
        // the player returns to its lane.
        var beacons = GetComponentsInChildren<LightBeaconController>(true);
        foreach (var beacon in beacons)
        {
            var colliderMaxBounds = this.playerVehicle.GetComponent<Collider2D>().bounds.max;

            // A beacon counts as passed once its x is at or behind the right edge of the player's
            // collider.
            var isBeaconAheadOfVehicle = beacon.transform.position.x > colliderMaxBounds.x;
            if (beacon.isConsumable && !isBeaconAheadOfVehicle)
            {
                Destroy(beacon.gameObject);
                continue;
            }

            //toggle on and off beacons to match player's lane
            var shouldBeOn = beacon.laneIndex == playerVehicle.laneIndex;
            beacon.gameObject.SetActive(shouldBeOn);
        }
    }

    private bool AnyInputs(params KeyCode[] keys)
    {
        foreach (KeyCode key in keys)
        {
            if (Input.GetKeyDown(key))
                return true;
        }
        return false;
    }

    private IEnumerator DoRandomBarks()
    {
        // Every 2 seconds it rolls in sequence, so the chances per tick are 5% good, 4.75% bad and
        // about 4.51% neutral; the loop exits at the first check after IsRaceRunning becomes
        // false.
        while (IsRaceRunning)
        {
            if (UnityEngine.Random.value <= 0.05f)
            {
                DoDriverBark(BARK_TYPE.GOOD);
            }
            else
            if (UnityEngine.Random.value <= 0.05f)
            {
                DoDriverBark(BARK_TYPE.BAD);
            }
            else
            if (UnityEngine.Random.value <= 0.05f)
            {
                DoDriverBark(BARK_TYPE.NEUTRAL);
            }


            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Picks the driver, shotgun or support crew member with equal odds, shows them on the portrait
    /// and displays a matching line if the bark manager has one.
    /// </summary>
    public void DoDriverBark(BARK_TYPE type)
    {
        // Ignored while a bark is on screen, so a new bark never interrupts the four-second
        // display.
        if (barkContainer.activeSelf)
            return;

        var speaker = this.characterAndCarInstance.driverInstance;

        switch (UnityEngine.Random.Range(0, 3))
        {
            case 1: speaker = characterAndCarInstance.shotgunInstance; break;
            case 2: speaker = characterAndCarInstance.supportInstance; break;
        }

        // The portrait changes even when no bark entry is found for this speaker.
        avatar.Render(speaker);

        var barkEntry = driverBarkManager.GetEntry(type, speaker.unitType);

        if (barkEntry != null)
        {
            barkText.text = barkEntry.text;
            StartCoroutine(DisplayDriverBark());
        }
    }

    /// <summary>
    /// Plays the refresh effect on the player vehicle and calls Refresh on every numbered ability
    /// controller; the special controller is not included.
    /// </summary>
    internal void AbilityRefreshAbilities()
    {
        Instantiate(refreshPrefab, playerVehicle.transform);
        for (int i = 0; i < abilityControllers.Count; i++)
        {
            abilityControllers[i].Refresh();
        }
    }

    internal void AbilityLooseSprings()
    {
        Instantiate(jumpPrefab, playerVehicle.transform);
        // Adds an impulse-like velocity change of 5 forward and 10 up to the current velocity.
        playerVehicle.GetComponent<Rigidbody2D>().velocity += new Vector2(5, 10);
    }

    internal void AbilityNitro()
    {
        Instantiate(nitroPrefab, playerVehicle.transform);
        StartCoroutine(TriggerAbilityNitro());
    }

    /// <summary>
    /// Nitro lasts two seconds and shield three; each coroutine turns the effect on, waits, then
    /// turns it off.
    /// </summary>
    private IEnumerator TriggerAbilityNitro()
    {
        playerVehicle.ActivateNitro();
        yield return new WaitForSeconds(2);
        playerVehicle.DeactivateNitro();
    }

    internal void AbilityFixVehicle()
    {
        Instantiate(repairPrefab, playerVehicle.transform);
        // Heals the vehicle and all three crew members by 1 each.
        characterAndCarInstance.vehicleInstance.FixOrHeal(1);
        characterAndCarInstance.driverInstance.FixOrHeal(1);
        characterAndCarInstance.shotgunInstance.FixOrHeal(1);
        characterAndCarInstance.supportInstance.FixOrHeal(1);
    }

    internal void AbilityShield()
    {
        Instantiate(shieldPrefab, playerVehicle.transform);
        StartCoroutine(TriggerAbilityShield());
    }

    private IEnumerator TriggerAbilityShield()
    {
        playerVehicle.ActivateShield();
        yield return new WaitForSeconds(3);
        playerVehicle.DeactivateShield();
    }

    /// <summary>
    /// Player pressed a lane switch key.
    /// </summary>
    /// <param name="indexOffset">How much to adjust the lane index of the player</param>
    private void SwitchLane(int indexOffset)
    {
        // Targets outside 0 to nrOfDrivers-1 are ignored, so the player cannot leave the outermost
        // lanes.
        int index = playerTrackIndex + indexOffset;
        int max = raceModel.nrOfDrivers;
        if (index == -1 || index == max)
            return;

        Collider2D playerCollider = playerVehicle.GetComponent<Collider2D>();

        //The tracks has 3 lanes - the currentIndex would track this. ONLY current index
        List<LaneSwitchBlocker> blockers = tracks[index].GetComponentsInChildren<LaneSwitchBlocker>().ToList();

        Debug.Log("Getting blockers on lane: " + index + " - " + blockers.Count);

        foreach (var blocker in blockers)
        {
            var blockerCollider = blocker.GetComponent<Collider2D>();

            //Temporarily check only on-Screen collisions (ignore Z axis)
            var sizeModifier = 0.70f;
            var playerBounds = new Bounds(playerCollider.bounds.center, playerCollider.bounds.size * sizeModifier);
            var blockerBounds = new Bounds(blockerCollider.bounds.center, blockerCollider.bounds.size * sizeModifier);

            playerBounds.center = new Vector3(playerBounds.center.x, playerBounds.center.y, 0);
            blockerBounds.center = new Vector3(blockerBounds.center.x, blockerBounds.center.y, 0);

            bool intersects = playerBounds.Intersects(blockerBounds);
            // Only blockers whose range matches the target lane and that overlap the player on
            // screen cancel the switch.
            if (blocker.IsMatch(index, index))
                if (intersects)
                {
                    return;
                }
        }

        // Reparenting while keeping the local position moves the vehicle by the lanes' offset;
        // going from lane 0 to 1 shifts it up by layerSpacing and back by 5 in z.
        Vector3 previousPos = playerVehicle.transform.localPosition;
        playerVehicle.transform.parent = tracks[index].transform;
        playerVehicle.transform.localPosition = previousPos;

        playerVehicle.laneIndex = index;
        // Layers must follow the new lane, or the vehicle would keep colliding with the old lane's
        // road and render in its sorting layer.
        SetLayerOnAll(playerVehicle.gameObject, index);
        SetSpriteRendererLayerOnAll(playerVehicle.gameObject, index);
    }

    /// <summary>
    /// Fraction of the distance still to go: 1 at the start line and 0 at the finish; with a
    /// distance of 100 and a vehicle 25 units past the start it gives 0.75.
    /// </summary>
    private float GetProgress(VehicleController target)
            => (finishPosition - target.transform.localPosition).x / distanceOfTrack;

    private void FixedUpdate()
    {
        if (!IsRaceRunning)
            return;

        // Time.deltaTime inside FixedUpdate returns the fixed step, so this sums race time in
        // physics steps.
        this.raceDuration += Time.deltaTime;

        List<float> progressList = new List<float>();
        foreach (VehicleController vehicle in npcVehicles)
        {
            progressList.Add(GetProgress(vehicle));
        }

        miniAvatar0.healthtext.text = this.characterAndCarInstance.driverInstance.RemainingHealth.ToString();
        miniAvatar1.healthtext.text = this.characterAndCarInstance.shotgunInstance.RemainingHealth.ToString();
        miniAvatar2.healthtext.text = this.characterAndCarInstance.supportInstance.RemainingHealth.ToString();

        raceProgressionManager.UpdateDrivers(GetProgress(playerVehicle), progressList);
        // The displayed speed is currentSpeed times 11.5, truncated to an integer; a speed of 10
        // shows as 115.
        speedValueText.text = ((int)(playerVehicle.currentSpeed * 11.5f)).ToString();

        var accelerationRatio = playerVehicle.currentAcceleration / playerVehicle.maxAcceleration;
        // Near full acceleration the bar jitters: a ratio of 1, a step of 0.02 and a random value
        // of 0.5 give 0.9 + 0.03 = 0.93.
        if (accelerationRatio >= 0.9f)
        {
            speedGradientImage.fillAmount = accelerationRatio * 0.9f + 0.1f * Time.deltaTime * UnityEngine.Random.value * 30;
        }
        else
        {
            speedGradientImage.fillAmount = accelerationRatio;
        }

        bool PlayerWin = false;
        bool NPCWin = false;
        // A vehicle that has reached the finish x sets a flag; if the player and an NPC both cross
        // in the same step, the player wins.
        for (int i = 0; i < allVehicles.Count; i++)
        {
            VehicleController vehicle = allVehicles[i];
            if (vehicle.transform.localPosition.x >= finishPosition.x)
            {
                if (vehicle.isPlayer)
                {
                    PlayerWin = true;
                }
                else
                {
                    NPCWin = true;
                }
            }

        }


        // endGame clears IsRaceRunning, so the next step returns early and the end screen is shown
        // once per finish.
        if (PlayerWin)
        {
            gameWin();
        }
        else if (NPCWin)
        {
            gameLoss();
        }


    }

    public void Collect(CurrencyPackage rewards)
    {
        // Adds to the race's running total, which gameWin and gameLoss pass to the end screen.
        this.raceModel.collectedRewards += rewards;
    }

    public void BackToMap()
    {
        // Does nothing when no loading-screen manager is present in the scene.
        var loadingManager = FindObjectOfType<LoadingScreenManager>();
        if (loadingManager != null)
        {
            loadingManager.LoadScene(GameScenes.MAP);
        }
    }

    /// <summary>
    /// Sets the physics layer on the object and on all its descendants, inactive ones included.
    /// </summary>
    private static void SetLayerOnAll(GameObject obj, int laneIndex)
    {
        var layeredChildren = obj.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in layeredChildren)
        {
            child.gameObject.layer = COLLISION_LAYER_INDEX_START + laneIndex;
        }
    }

    #region rendering related stuff

    /// <summary>
    /// Sets the sorting layer on every renderer under the object, inactive ones included, leaving
    /// each sortingOrder unchanged.
    /// </summary>
    private static void SetSpriteRendererLayerOnAll(GameObject obj, int laneIndex)
    {
        var sortedChildren = obj.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer child in sortedChildren)
        {
            child.sortingLayerName = TRACK_RENDERER_PREFIX + laneIndex;
        }
    }

    #endregion


    #region end game related methods
    private void gameWin()
    {
        endGame();
        // A win passes the race's fixed rewards along with the collected ones; a loss passes null
        // for the fixed rewards.
        raceEndGamePopup.ShowEndScreen(raceModel.rewards, raceModel.collectedRewards, characterAndCarInstance, raceDuration);
    }
    private void gameLoss()
    {
        endGame();
        raceEndGamePopup.ShowEndScreen(null, raceModel.collectedRewards, characterAndCarInstance, raceDuration);
    }
    /// <summary>
    /// Powers all vehicles and starts the random bark loop, which runs until endGame clears the
    /// flag.
    /// </summary>
    private void startGame()
    {
        IsRaceRunning = true;
        foreach (var veh in allVehicles)
        {
            veh.IsBeingPowered = true;
        }
        StartCoroutine(DoRandomBarks());
    }
    private void endGame()
    {
        IsRaceRunning = false;
        foreach (var veh in allVehicles)
        {
            veh.IsBeingPowered = false;
        }
    }

    /// <summary>
    /// Player death ends the race as a loss; an NPC is dropped from every list so it no longer
    /// counts for progress or winning, and in both cases wreckage replaces the destroyed vehicle on
    /// its lane.
    /// </summary>
    public void kill(VehicleController victim)
    {
        if (victim.isPlayer)
        {
            gameLoss();
        }
        else
        {
            npcVehicles.Remove(victim);
            allVehicles.Remove(victim);
            npcDriverAndCars.Remove(victim.driverAndCarInstance);
            allDriverAndCarInstances.Remove(victim.driverAndCarInstance);
        }

        var wreckage = Instantiate(hoboCarWreckagePrefab, victim.transform.parent);
        wreckage.transform.position = victim.transform.position;
        wreckage.transform.rotation = victim.transform.rotation;
        // The wreckage takes the victim's lane sorting layer so it draws with that lane.
        SetSpriteRendererLayerOnAll(wreckage, victim.laneIndex);
        Destroy(victim.gameObject);
    }

    #endregion

    private void OnDrawGizmos()
    {
        // Draws the bottomMostPoint line in the editor, extended 20 units past each end of the
        // track.
        float overhead = 20;
        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(-overhead, bottomMostPoint), new Vector3(finishPosition.x + overhead, bottomMostPoint));
    }

}
