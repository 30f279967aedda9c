/*
 * Drives the world map screen. It turns the current profile's events and races into clickable map
 * markers, advances the calendar when actions are spent, and refreshes the clock, currency and
 * page UI. Profile data is read through a game manager that is found in the scene or created on
 * demand with slot 0. Each event or race remembers its marker index in the container's child
 * order, so placements persist across reloads, while new ones get a random allowed marker.
 * Calendar rollovers drive regeneration: a new day rebuilds races and events, and a new week adds
 * a weekly event and restocks the shop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{
    [SerializeField] protected GameDataProvider gameDataProvider;

    [Header("Time Elements")]
    [SerializeField] protected Transform uiClockArrow;
    [SerializeField] protected Text uiDaysTextField;
    [SerializeField] protected Text uiWeekTextField;

    [Header("Currency Elements")]
    [SerializeField] protected Text uiCashTextField;
    [SerializeField] protected Text uiInfamyTextField;

    [Header("Page Managers")]
    [SerializeField] protected EliteMapManager eliteMapManager;
    [SerializeField] protected EventManager eventManager;
    [SerializeField] protected FolderPopupManager folderPopupManager;
    [SerializeField] protected HomePageManager homePageManager;
    [SerializeField] protected DriversManagerPage driversManagerPage;
    [SerializeField] protected RaceManagerPage raceManagerPage;
    [SerializeField] protected ShopManagerPage shopManagerPage;

    [Header("Map Elements")]
    [SerializeField] protected GameObject markersContainer;
    [SerializeField] protected Button fishingMapMarker;

    protected LoadingScreenManager loadingScreenManager;

    protected GameManager _gameManager = null;
    /// <summary>
    /// Resolved lazily on first access. When no GameManager is in the scene, one is created and
    /// given this provider before SelectProfile(0) runs. The order matters because a missing save
    /// file makes Load generate a profile through that provider.
    /// </summary>
    protected GameManager gameManager
    {
        get
        {
            // fake game manager for testing to not go through the profiles flow each time.
            if (_gameManager == null)
            {
                _gameManager = FindObjectOfType<GameManager>();

                if (_gameManager == null)
                {
                    _gameManager = new GameObject("Fake Game Manager").AddComponent<GameManager>();
                    _gameManager.gameDataProvider = gameDataProvider;

                    _gameManager.SelectProfile(0);
                }
            }
            return _gameManager;
        }
    }

    /// <summary>
    /// Not cached: each read goes through GetCurrentProfile, so it follows whatever slot the game
    /// manager currently has selected.
    /// </summary>
    public PlayerProfileModel playerProfile
    {
        get
        {
            return gameManager.GetCurrentProfile();
        }
    }
    private CalendarModel calendarModel
    {
        get
        {
            return playerProfile.calendarModel;
        }
    }

    public static List<MapPage> MAP_PAGES = new List<MapPage>(new MapPage[]
    {
        MapPage.HOME,
        MapPage.SHOP,
        MapPage.CHARACTER_MANAGER,
        MapPage.CHARACTER_PROFILE,
        MapPage.VEHICLE_PROFILE,
        MapPage.RACE_MANAGER
    });

    public void OpenHyperlink(string link)
    {
    }

    void Awake()
    {
        // Each click asks the provider for a new random fishing event rather than reusing one.
        fishingMapMarker.onClick.AddListener(() =>
        {
            eventManager.RenderFishing(gameDataProvider.GetRandomFishingEvent());
        });

        List<Transform> mapMarkers = markersContainer.GetChildren();
        for (int i = 0; i < mapMarkers.Count; i++)
        {
            // mapMarker is declared inside the loop, so each click handler captures its own
            // marker.
            MapMarker mapMarker = mapMarkers[i].GetComponent<MapMarker>();
            mapMarker.gameObject.SetActive(false);
            mapMarker.GetComponent<Button>().onClick.AddListener(() =>
            {
                switch (mapMarker.type)
                {
                    case MapMarkerType.RACE:
                        folderPopupManager.OpenRaceManagerPage(mapMarker.raceInstance);
                        break;
                    case MapMarkerType.EVENT:
                        // The event is removed from the profile before rendering, so it is not
                        // placed on the map again the next time Awake walks the profile's events.
                        // The marker is then cleared.
                        playerProfile.events.Remove(mapMarker.eventInstance);
                        eventManager.Render(mapMarker.eventInstance);
                        mapMarker.Clear();
                        break;
                    case MapMarkerType.BOSS:
                        break;
                }
            });
        }

        // Markers are cleared first, then filled from the profile. An instance with a stored index
        // goes back to that child of the container, and one with -1 is placed on a random allowed
        // marker.
        ClearAllMapMarkers();

        List<Transform> markers = markersContainer.GetChildren();
        foreach (EventInstance eventInstance in playerProfile.events.GetValues())
        {
            if (eventInstance.mapMarkerIndex != -1)
            {
                // The stored index assumes the container's children are in the same order as when
                // the index was recorded.
                markers[eventInstance.mapMarkerIndex].GetComponent<MapMarker>().Render(eventInstance);
            }
            else
            {
                FindMapMarkerFor(eventInstance);
            }
        }

        foreach (RaceInstance raceInstance in playerProfile.races.GetValues())
        {
            if (raceInstance.mapMarkerIndex != -1)
            {
                markers[raceInstance.mapMarkerIndex].GetComponent<MapMarker>().Render(raceInstance);
            }
            else
            {
                FindMapMarkerFor(raceInstance);
            }
        }

        UpdateEverything();
    }

    public void OnClickTheClockArm()
    {
        ConsumeActions(1);
    }

    private void ClearAllMapMarkers()
    {
        List<Transform> markers = markersContainer.GetChildren();
        foreach (Transform marker in markers)
        {
            marker.GetComponent<MapMarker>().Clear();
        }
    }

    /// <summary>
    /// Clears every marker, then replaces the profile's races and events with new random ones
    /// placed on the map.
    /// </summary>
    public void RegenerateMapMarkers()
    {
        ClearAllMapMarkers();
        RegenerateRaces();
        RegenerateEvents();
    }

    /// <summary>
    /// Empties both shop lists and refills them to the provider's default counts, the same counts a
    /// generated profile starts with.
    /// </summary>
    void RegenerateShop()
    {
        playerProfile.shopCharacters.Clear();
        playerProfile.shopVehicles.Clear();

        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_SHOP_DRIVERS; i++)
        {
            playerProfile.shopCharacters.Add(gameDataProvider.GetRandomCharacter(0.5f));
        }

        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_SHOP_VEHICLES; i++)
        {
            playerProfile.shopVehicles.Add(gameDataProvider.GetRandomVehicle(0.5f));
        }
    }

    void RegenerateEvents()
    {
        playerProfile.events.Clear();
        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_EVENTS; i++)
        {
            AddEvent();
        }
    }

    void RegenerateRaces()
    {
        playerProfile.races.Clear();
        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_RACES; i++)
        {
            AddRace();
        }
    }

    /// <summary>
    /// Takes the first marker in shuffled order that allows events. The index saved is the position
    /// in the unshuffled child list, which is what Awake uses. If no marker allows it, the index is
    /// left as it was and nothing is rendered.
    /// </summary>
    private void FindMapMarkerFor(EventInstance eventInstance)
    {
        List<Transform> markers = markersContainer.GetChildren();
        List<Transform> shuffledMarkers = markers.GetShuffled();
        for (int i = 0; i < shuffledMarkers.Count; i++)
        {
            MapMarker mapMarker = shuffledMarkers[i].GetComponent<MapMarker>();
            if (mapMarker.IsThisAllowed(MapMarkerType.EVENT))
            {
                eventInstance.mapMarkerIndex = markers.IndexOf(shuffledMarkers[i]);
                mapMarker.Render(eventInstance);
                break;
            }
        }
    }

    /// <summary>
    /// Same search as the event overload, testing for race markers instead.
    /// </summary>
    private void FindMapMarkerFor(RaceInstance raceInstance)
    {
        List<Transform> markers = markersContainer.GetChildren();
        List<Transform> shuffledMarkers = markers.GetShuffled();
        for (int i = 0; i < shuffledMarkers.Count; i++)
        {
            MapMarker mapMarker = shuffledMarkers[i].GetComponent<MapMarker>();
            if (mapMarker.IsThisAllowed(MapMarkerType.RACE))
            {
                raceInstance.mapMarkerIndex = markers.IndexOf(shuffledMarkers[i]);
                mapMarker.Render(raceInstance);
                break;
            }
        }
    }

    /// <summary>
    /// The event joins the profile before the search, so it stays in the profile even if no allowed
    /// marker is found.
    /// </summary>
    public void AddEvent()
    {
        EventInstance eventInstance = gameDataProvider.GetRandomEvent();
        playerProfile.events.Add(eventInstance);

        FindMapMarkerFor(eventInstance);
    }

    public void AddRace()
    {
        RaceInstance raceInstance = gameDataProvider.GetRandomRace();
        playerProfile.races.Add(raceInstance);

        FindMapMarkerFor(raceInstance);
    }

    /// <summary>
    /// Clamps the request to what is left; for example, asking for 3 with 1 remaining consumes 1.
    /// Day and week are recorded before the calendar advances, and an increase afterwards marks a
    /// rollover.
    /// </summary>
    public void ConsumeActions(uint nrOfActions)
    {
        nrOfActions = (uint)Mathf.Min(nrOfActions, calendarModel.actionsRemaining);

        uint days = calendarModel.days;
        uint week = calendarModel.week;

        calendarModel.ConsumeActions(nrOfActions);

        if (days < calendarModel.days)
        {
            RegenerateMapMarkers();
        }

        // A new week adds the calendar's weekly event and restocks the shop. A day change and a
        // week change can both fire in one call.
        if (week < calendarModel.week)
        {
            calendarModel.GenerateNewWeeklyEvent();
            RegenerateShop();
        }

        UpdateUITime();
    }

    /// <summary>
    /// Runs every frame, refreshing currency, clock, elite drivers and the home page. The drivers
    /// page is refreshed only through UpdateEverything.
    /// </summary>
    public void Update()
    {
        UpdateCurrencies();
        UpdateUITime();
        UpdateEliteDrivers();
        UpdateUITime();

        homePageManager.UpdateHomePage();
    }

    public void UpdateEverything()
    {
        UpdateCurrencies();
        UpdateUITime();
        UpdateEliteDrivers();
        UpdateAllPages();
        UpdateUITime();
    }

    private void UpdateEliteDrivers()
    {
        eliteMapManager.UpdateCharacters();
    }

    private void UpdateUITime()
    {
        // The angle grows with actions remaining. With ACTIONS_PER_DAY at 8 the step is 45
        // degrees, so 8 left gives 360. The division is integer, so per-day counts that don't
        // divide 360 round each step down.
        uiClockArrow.localEulerAngles = new Vector3(
        0f,
        0f,
        360 / CalendarModel.ACTIONS_PER_DAY * calendarModel.actionsRemaining);

        uiWeekTextField.text = "Week: " + calendarModel.week;
        // The day label shows days remaining, not the day counter compared in ConsumeActions.
        uiDaysTextField.text = "Day: " + calendarModel.daysRemaining;
    }

    private void UpdateCurrencies()
    {
        uiCashTextField.text = playerProfile.cash.ToString();
        uiInfamyTextField.text = playerProfile.infamy.ToString();
    }

    private void UpdateAllPages()
    {
        homePageManager.UpdateHomePage();
        driversManagerPage.UpdateDrivers();
    }
}
