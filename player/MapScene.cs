/*
 * Builds the Map scene: one root with a MapManager and a Canvas whose children and prefabs are
 * handed to named fields through Wiring.Set. The map view is MapWidth by MapHeight and holds one
 * marker per MarkerRules entry and a fishing marker. The canvas also holds a HUD, five favourite
 * views, the event popup, the folder with its pages, and a tooltip layer. FolderSheets, added to
 * the folder's Animator, shows and hides the folder's sheets by animator state. CursorRelay passes
 * pointer events on the map view to its CursorManager.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the "Map" scene: the draggable map with its markers, the clock, currencies and favourite
/// views, the event popup, the folder with its bookmarks and home page (the other pages come from
/// MapPages) and the tooltip layer. Wiring fills every field left unset here.
/// </summary>
public static class MapScene
{
    /// <summary>
    /// The Centre child sits at half of each, (1500, 1000).
    /// </summary>
    public const float MapWidth = 3000f, MapHeight = 2000f;

    // Marker lists: whitelist, blacklist. A whitelist decides alone, so marker 8 takes events.
    static readonly (MapMarkerType[] white, MapMarkerType[] black)[] MarkerRules =
    {
        (new[] { MapMarkerType.RACE }, new MapMarkerType[0]),
        (new[] { MapMarkerType.RACE }, new MapMarkerType[0]),
        (new[] { MapMarkerType.RACE }, new MapMarkerType[0]),
        (new[] { MapMarkerType.RACE }, new MapMarkerType[0]),
        (new[] { MapMarkerType.EVENT }, new MapMarkerType[0]),
        (new[] { MapMarkerType.EVENT }, new MapMarkerType[0]),
        (new[] { MapMarkerType.EVENT }, new MapMarkerType[0]),
        (new[] { MapMarkerType.EVENT }, new MapMarkerType[0]),
        (new[] { MapMarkerType.EVENT }, new[] { MapMarkerType.EVENT }),
        (new MapMarkerType[0], new[] { MapMarkerType.RACE }),
        (new MapMarkerType[0], new[] { MapMarkerType.EVENT }),
        (new[] { MapMarkerType.BOSS }, new MapMarkerType[0]),
    };

    public static void Build(Assets assets)
    {
        // The root carries the MapManager; everything else hangs under its Canvas child.
        GameObject map = Wiring.Root("Map", typeof(MapManager));
        MapManager mapManager = map.GetComponent<MapManager>();
        GameObject canvas = Wiring.Child(map, "Canvas");

        // One tooltip prefab of each kind, shared by all markers and favourite views.
        EventTooltipRenderer eventTooltip = Wiring.Prefab("EventTooltip", typeof(EventTooltipRenderer)).GetComponent<EventTooltipRenderer>();
        EliteTooltip eliteTooltip = Wiring.Prefab("EliteTooltip", typeof(EliteTooltip)).GetComponent<EliteTooltip>();

        // The map: dragged, clamped to the screen, centred on its middle at start.
        GameObject view = Wiring.Child(canvas, "MapView", typeof(RectTransform), typeof(DraggableElement), typeof(CursorManager), typeof(CursorRelay));
        // The view's rect is sized to the map and is also the DraggableElement's mapSize.
        RectTransform viewRect = view.GetComponent<RectTransform>();
        viewRect.sizeDelta = new Vector2(MapWidth, MapHeight);
        Wiring.Set(view.GetComponent<DraggableElement>(), "mapSize", viewRect);
        GameObject centre = Wiring.Child(view, "Centre");
        centre.transform.localPosition = new Vector3(MapWidth / 2, MapHeight / 2);
        Wiring.Set(view.GetComponent<DraggableElement>(), "initialTarget", centre);

        GameObject markers = Wiring.Child(view, "Markers");
        for (int i = 0; i < MarkerRules.Length; i++)
        {
            GameObject marker = Wiring.Child(markers, "Marker" + i, typeof(Button), typeof(MapMarker));
            // x is 200 + 230i and y cycles every five markers: marker 0 sits at (200, 300), marker
            // 5 at (1350, 300), marker 11 at (2730, 420).
            marker.transform.localPosition = new Vector3(200 + 230 * i, 300 + 120 * (i % 5));
            MapMarker mapMarker = marker.GetComponent<MapMarker>();
            // Each marker gets new lists copied from its rule's arrays.
            Wiring.Set(mapMarker, "whitelist", new List<MapMarkerType>(MarkerRules[i].white));
            Wiring.Set(mapMarker, "blacklist", new List<MapMarkerType>(MarkerRules[i].black));
            Wiring.Set(mapMarker, "tooltipPrefab", eventTooltip);
        }
        Wiring.Set(mapManager, "markersContainer", markers);

        // The fishing marker has type FISHING and no whitelist or blacklist set here.
        Button fishing = Wiring.SoundButton(view, "Fishing", null);
        MapMarker fishingMarker = fishing.gameObject.AddComponent<MapMarker>();
        fishingMarker.type = MapMarkerType.FISHING;
        Wiring.Set(fishingMarker, "tooltipPrefab", eventTooltip);
        Wiring.Set(mapManager, "fishingMapMarker", fishing);

        // Clock, currencies, the home and shop buttons.
        GameObject hud = Wiring.Child(canvas, "HUD");
        // The clock arm's button calls OnClickTheClockArm, and its transform is the clock arrow.
        Button clockArm = Wiring.SoundButton(hud, "ClockArm", mapManager.OnClickTheClockArm);
        Wiring.Set(mapManager, "uiClockArrow", clockArm.transform);
        Wiring.Set(mapManager, "uiCashTextField", Wiring.Child<Text>(hud, "Cash"));
        Wiring.Set(mapManager, "uiInfamyTextField", Wiring.Child<Text>(hud, "Infamy"));
        Wiring.Set(mapManager, "uiWeekTextField", Wiring.Child<Text>(hud, "Week"));
        Wiring.Set(mapManager, "uiDaysTextField", Wiring.Child<Text>(hud, "Day"));
        // Home and Shop get no listener here; they go to the FolderPopupManager below.
        Button homeButton = Wiring.SoundButton(hud, "Home", null, "Home");
        Button shopButton = Wiring.SoundButton(hud, "Shop", null, "Shop");

        // Five favourite-driver views; EliteMapManager renders slot i into child i.
        GameObject favourites = Wiring.Child(canvas, "Favourites", typeof(EliteMapManager));
        // The favourites object is its own container, so its children Fav0 to Fav4 are the views.
        Wiring.Set(favourites.GetComponent<EliteMapManager>(), "characterViewContainer", favourites);
        for (int i = 0; i < 5; i++)
        {
            Button fav = Wiring.SoundButton(favourites, "Fav" + i, null);
            // Each view gets an Image per item view, and its textLabel is marked with LeaveUnset.
            EquipmentRenderer favView = fav.gameObject.AddComponent<EquipmentRenderer>();
            WithViews(favView);
            Wiring.LeaveUnset(favView, "textLabel");
            Wiring.Set(fav.gameObject.AddComponent<MapEliteCharacter>(), "tooltipPrefab", eliteTooltip);
        }

        BuildEvent(canvas);

        // The folder: its animator's states show and hide the sheets, as its clips would.
        GameObject folder = Wiring.Child(canvas, "Folder", typeof(Animator), typeof(FolderPopupManager));
        FolderPopupManager folderPopup = folder.GetComponent<FolderPopupManager>();
        GameObject bookmarks = Wiring.Child(folder, "Bookmarks", typeof(FolderBookmarks));
        GameObject pages = Wiring.Child(folder, "Pages");
        Button closePages = Wiring.SoundButton(folder, "Close", null, "X");
        // The sheets are bookmarks, pages and the close button.
        FolderSheets sheets = ScriptableObject.CreateInstance<FolderSheets>();
        sheets.sheets.AddRange(new[] { bookmarks, pages, closePages.gameObject });
        Animator animator = folder.GetComponent<Animator>();
        // Both behaviours go on the folder's Animator.
        animator.behaviours.Add(sheets);
        animator.behaviours.Add(ScriptableObject.CreateInstance<ControllerForFolderBehavior>());
        Wiring.Set(folderPopup, "closePagesButton", closePages);
        Wiring.Set(folderPopup, "homeButton", homeButton);
        Wiring.Set(folderPopup, "shopButton", shopButton);
        // All three sheets start inactive until FolderSheets sees the covering state.
        foreach (GameObject sheet in sheets.sheets) sheet.SetActive(false);

        FolderBookmarks folderBookmarks = bookmarks.GetComponent<FolderBookmarks>();
        // The active bookmark has a Text child; inactive bookmarks get an empty label and the exit
        // bookmark "Exit".
        GameObject current = Wiring.Prefab("Current");
        Wiring.Child<Text>(current, "Text");
        Wiring.Set(folderBookmarks, "activeBookmark", current);
        Wiring.Set(folderBookmarks, "inactiveBookmark", SoundPrefab("Bookmark", ""));
        Wiring.Set(folderBookmarks, "exitBookmark", SoundPrefab("Exit", "Exit"));

        // Home is made first, so it is child 0 of Pages, ahead of the five pages MapPages adds.
        GameObject home = Wiring.Child(pages, "Home", typeof(HomePageManager));
        home.SetActive(false);
        MapPages.Build(pages, mapManager);

        // Made last, so the tooltip layer is the canvas's last child and is drawn above the rest.
        Wiring.Child(canvas, "Tooltips", typeof(TooltipLayer));
    }

    /// <summary>The event popup: question with numbered choices, answer with dice and effect rows, fishing.</summary>
    static void BuildEvent(GameObject canvas)
    {
        GameObject popup = Wiring.Child(canvas, "Event", typeof(EventManager));
        EventManager eventManager = popup.GetComponent<EventManager>();
        Wiring.Set(eventManager, "title", Wiring.Child<Text>(popup, "Title"));

        // The description belongs to the question, so the answer and fishing panels don't show it.
        GameObject question = Wiring.Child(popup, "Question");
        Wiring.Set(eventManager, "question", question);
        Wiring.Set(eventManager, "description", Wiring.Child<Text>(question, "Description"));
        Wiring.Set(eventManager, "choiceContainer", Wiring.Child(question, "Choices"));

        // The elite button prefab gets sounds and image views and is used by both choice prefabs.
        GameObject eliteButton = Wiring.Prefab("Elite", typeof(Button), typeof(EquipmentRenderer));
        Wiring.AddSounds(eliteButton);
        WithViews(eliteButton.GetComponent<EquipmentRenderer>());
        GameObject normal = Wiring.Prefab("Choice", typeof(Button), typeof(EventChoiceController));
        Wiring.AddSounds(normal);
        // EliteChoice has no Button, unlike Choice; both get the same children below.
        GameObject withElites = Wiring.Prefab("EliteChoice", typeof(EventChoiceController));
        foreach (GameObject choice in new[] { normal, withElites })
        {
            EventChoiceController controller = choice.GetComponent<EventChoiceController>();
            Wiring.Set(controller, "optionNumber", Wiring.Child<Text>(choice, "Number"));
            Wiring.Set(controller, "optionDescription", Wiring.Child<Text>(choice, "Text"));
            Wiring.Set(controller, "optionDiceValue", Wiring.Child<Text>(choice, "DC"));
            Wiring.Set(controller, "eliteViews", Wiring.Child(choice, "Elites"));
            Wiring.Set(controller, "elitePrefab", eliteButton.GetComponent<EquipmentRenderer>());
        }
        Wiring.Set(eventManager, "choiceNormalPrefab", normal.GetComponent<EventChoiceController>());
        Wiring.Set(eventManager, "choiceWithElitesPrefab", withElites.GetComponent<EventChoiceController>());

        GameObject answer = Wiring.Child(popup, "Answer");
        Wiring.Set(eventManager, "answer", answer);
        Wiring.Set(eventManager, "answerText", Wiring.Child<Text>(answer, "Text"));
        Wiring.Set(eventManager, "d20YourRoll", Wiring.Child<DiceController>(answer, "YourDie"));
        Wiring.Set(eventManager, "yourRollText", Wiring.Child<Text>(answer, "YourRoll"));
        Wiring.Set(eventManager, "d20EnemyRoll", Wiring.Child<DiceController>(answer, "EnemyDie"));
        Wiring.Set(eventManager, "enemyRollText", Wiring.Child<Text>(answer, "EnemyRoll"));
        GameObject bonus = Wiring.Child(answer, "BonusDice");
        List<DiceController> d6 = new List<DiceController>();
        // Three bonus dice, children D6_0 to D6_2.
        for (int i = 0; i < 3; i++) d6.Add(Wiring.Child<DiceController>(bonus, "D6_" + i));
        Wiring.Set(eventManager, "d6Dices", d6);
        Wiring.Set(eventManager, "rewardsOrPenaltiesContainer", Wiring.Child(answer, "Rows"));

        GameObject row = Wiring.Prefab("Row", typeof(EventRewardOrPenaltyController));
        EventRewardOrPenaltyController rowController = row.GetComponent<EventRewardOrPenaltyController>();
        // The row's fields are assigned directly, not through Wiring.Set.
        rowController.label = Wiring.Child<Text>(row, "Label");
        rowController.itemRenderer = Wiring.Child<EquipmentRenderer>(row, "Item");
        rowController.driverRenderer = Wiring.Child<EquipmentRenderer>(row, "Driver");
        rowController.carRenderer = Wiring.Child<EquipmentRenderer>(row, "Car");
        foreach (EquipmentRenderer r in new[] { rowController.itemRenderer, rowController.driverRenderer, rowController.carRenderer }) WithViews(r);
        rowController.cash = Wiring.Child(row, "Cash");
        rowController.infamy = Wiring.Child(row, "Infamy");
        rowController.time = Wiring.Child(row, "Time");
        rowController.racePin = Wiring.Child(row, "RacePin");
        rowController.eventPin = Wiring.Child(row, "EventPin");
        // All eight views in the row start inactive.
        foreach (GameObject view in new[] { rowController.itemRenderer.gameObject, rowController.driverRenderer.gameObject,
            rowController.carRenderer.gameObject, rowController.cash, rowController.infamy, rowController.time,
            rowController.racePin, rowController.eventPin })
            view.SetActive(false);
        Wiring.Set(eventManager, "rewardOrPenaltyControllerPrefab", rowController);

        GameObject fishing = Wiring.Child(popup, "Fishing");
        Wiring.Set(eventManager, "fishing", fishing);
        Wiring.Set(eventManager, "fishingDescription", Wiring.Child<Text>(fishing, "Text"));
        Wiring.Set(eventManager, "fishingRewardsContainer", Wiring.Child(fishing, "Rows"));

        // Close calls eventManager.Close; then every panel and the popup itself start inactive.
        Wiring.SoundButton(popup, "Close", eventManager.Close, "Close");
        question.SetActive(false);
        answer.SetActive(false);
        fishing.SetActive(false);
        popup.SetActive(false);
    }

    /// <summary>Gives the renderer's item views an Image each, so the views with no sprite hide.</summary>
    static void WithViews(EquipmentRenderer renderer)
    {
        // Only non-public instance fields of type GameObject whose names end in "View" are filled,
        // each with a new child of the same name carrying an Image.
        foreach (FieldInfo field in typeof(EquipmentRenderer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("View"))
                field.SetValue(renderer, Wiring.Child(renderer.gameObject, field.Name, typeof(Image)));
    }

    /// <summary>
    /// A button prefab with a Text label and sounds.
    /// </summary>
    static Button SoundPrefab(string name, string text)
    {
        GameObject prefab = Wiring.Prefab(name, typeof(Button));
        Wiring.Child<Text>(prefab, "Text").text = text;
        Wiring.AddSounds(prefab);
        return prefab.GetComponent<Button>();
    }
}

/// <summary>
/// Stands in for the folder's animation clips: the sheets come into view when "Nothing to Covered"
/// starts and leave it when "Covered to Nothing" ends.
/// </summary>
public class FolderSheets : StateMachineBehaviour
{
    public List<GameObject> sheets = new List<GameObject>();

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Entering the state named "Nothing to Covered" activates every sheet; leaving "Covered to
        // Nothing" deactivates them.
        if (stateInfo.IsName("Nothing to Covered")) foreach (GameObject sheet in sheets) sheet.SetActive(true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Covered to Nothing")) foreach (GameObject sheet in sheets) sheet.SetActive(false);
    }
}

/// <summary>Sends the pointer's enter, exit, down and up to the CursorManager beside it, as an event trigger would.</summary>
public class CursorRelay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Enter and up both call OnMouseOver; down calls OnMouseDown and exit calls OnMouseExit.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) => GetComponent<CursorManager>().OnMouseOver();
    public void OnPointerExit(PointerEventData eventData) => GetComponent<CursorManager>().OnMouseExit();
    public void OnPointerDown(PointerEventData eventData) => GetComponent<CursorManager>().OnMouseDown();
    public void OnPointerUp(PointerEventData eventData) => GetComponent<CursorManager>().OnMouseOver();
}
