/*
 * Drives the folder popup's open, page-turn and close animations through a queue of steps that run
 * one at a time. TurnToPage and the Open methods queue an opening animation when the folder isn't
 * open, a step that swaps bookmarks and visible page, an optional refresh, and the
 * covered-to-opened animation, then start the queue. Animation steps only set an Animator trigger.
 * The next one runs when the ControllerForFolderBehavior invokes the callback set in Awake. Other
 * steps call ContinueQueue themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FolderPopupManager : MonoBehaviour
{
    [SerializeField] protected GameDataProvider gameDataProvider = default(GameDataProvider);
    [SerializeField] protected MapManager mapManager = default(MapManager);
    [SerializeField] protected FolderBookmarks folderBookmarks = default(FolderBookmarks);

    [Header("Control Buttons")]
    [SerializeField] protected Button closePagesButton = default(Button);
    [SerializeField] protected Button openFolderButton = default(Button);
    [SerializeField] protected Button closeFolderButton = default(Button);
    [SerializeField] protected Button homeButton = default(Button);
    [SerializeField] protected Button shopButton = default(Button);

    [Header("Page Containers")]
    [SerializeField] protected HomePageManager homePage = default(HomePageManager);
    [SerializeField] protected DriverProfilePageManager characterProfilePage = default(DriverProfilePageManager);
    [SerializeField] protected DriversManagerPage characterManagerPage = default(DriversManagerPage);
    [SerializeField] protected CarProfilePageManager carProfilePageManager = default(CarProfilePageManager);
    [SerializeField] protected ShopManagerPage shopPage = default(ShopManagerPage);
    [SerializeField] protected RaceManagerPage raceManagerPage = default(RaceManagerPage);

    private Animator animator;
    private GameManager gameManager;
    /// <summary>
    /// A step that neither sets an animation trigger nor calls ContinueQueue stalls every step
    /// queued after it.
    /// </summary>
    private Queue<UnityEngine.Events.UnityAction> queue = new Queue<UnityEngine.Events.UnityAction>();
    /// <summary>
    /// Changed when an animation step runs, not when it is queued, so TurnToPage calls made while
    /// steps are pending see the earlier state.
    /// </summary>
    private bool _isFolderOpened = false;

    private PlayerProfileModel profile { get { return mapManager.playerProfile; } }
    public bool isFolderOpened { get { return _isFolderOpened; } }

    /// <summary>
    /// Only the first ControllerForFolderBehavior gets the callback; without one, animation steps
    /// never resume the queue.
    /// </summary>
    private void Awake()
    {
        animator = GetComponent<Animator>();
        ControllerForFolderBehavior[] behaviours = animator.GetBehaviours<ControllerForFolderBehavior>();
        if (behaviours != null && behaviours.Length > 0)
        {
            behaviours[0].OnAnimationFinished = OnAnimationFinished;
        }

        gameManager = FindObjectOfType<GameManager>();
        if (gameManager == null)
        {
            gameManager = new GameManager();
            gameManager.gameDataProvider = gameDataProvider;
            gameManager.Load();
            gameManager.SelectProfile(0);
        }

        AssignPopupFolderPageHandlers();
    }

    private void AssignPopupFolderPageHandlers()
    {
        closePagesButton.onClick.AddListener(() => { CloseFolder(); });
        homeButton.onClick.AddListener(() => { OpenHomePage(); });
        shopButton.onClick.AddListener(() => { OpenShopPage(); });
    }

    public void CloseFolder()
    {
        queue.Enqueue(() => AnimateFolderPopup(AnimationList.OPENED_TO_COVERED));
        queue.Enqueue(() => AnimateFolderPopup(AnimationList.COVERED_TO_NOTHING));
        ContinueQueue();
    }

    private void OnAnimationFinished()
    {
        ContinueQueue();
    }

    /// <summary>
    /// The refresh step ends with ContinueQueue so the opening animation queued after it still
    /// runs.
    /// </summary>
    private void OpenShopPage()
    {
        TurnToPage(MapPage.SHOP, () =>
        {
            shopPage.UpdateShopPage();
            ContinueQueue();
        });
    }

    private void OpenHomePage()
    {
        TurnToPage(MapPage.HOME, () =>
        {
            homePage.UpdateHomePage();
            ContinueQueue();
        });
    }

    public void OpenCharacterManager()
    {
        TurnToPage(MapPage.CHARACTER_MANAGER, () =>
        {
            characterManagerPage.UpdateDrivers();
            ContinueQueue();
        });
    }

    public void OpenDriverProfile(CharacterInstance data)
    {
        TurnToPage(MapPage.CHARACTER_PROFILE, () =>
        {
            characterProfilePage.UpdateProfilePage(data);
            ContinueQueue();
        });
    }

    public void OpenVehicleProfile(VehicleInstance data)
    {
        TurnToPage(MapPage.VEHICLE_PROFILE, () =>
        {
            carProfilePageManager.UpdateProfilePage(data);
            ContinueQueue();
        });
    }

    public void OpenRaceManagerPage(RaceInstance raceInstance)
    {
        TurnToPage(MapPage.RACE_MANAGER, () =>
        {
            raceManagerPage.UpdateRaceManager(raceInstance);
            ContinueQueue();
        });
    }

    /// <summary>
    /// With the folder closed, TurnToPage(HOME, refresh) queues four steps: Nothing to Covered,
    /// page swap, refresh, Covered to Opened. The page is swapped while covered. When already open,
    /// only the swap and refresh are queued, and they run at once with no animation.
    /// </summary>
    public void TurnToPage(MapPage page, UnityEngine.Events.UnityAction actionAfterFolderClose = null)
    {
        if (!isFolderOpened)
        {
            queue.Enqueue(() => AnimateFolderPopup(AnimationList.NOTHING_TO_COVERED));
        }

        queue.Enqueue(() =>
        {
            UpdateBookmarksAndPageVisibility(page);
            ContinueQueue();
        });

        if (actionAfterFolderClose != null)
        {
            queue.Enqueue(actionAfterFolderClose);
        }

        if (!isFolderOpened)
        {
            queue.Enqueue(() => AnimateFolderPopup(AnimationList.COVERED_TO_OPENED));
        }

        ContinueQueue();
    }

    /// <summary>
    /// Runs just the next step; with the queue empty it does nothing.
    /// </summary>
    private void ContinueQueue()
    {
        if (queue.Count > 0)
        {
            Debug.Log("~~~~~~~~~~~~~~~~~~~~");
            UnityEngine.Events.UnityAction action = queue.Dequeue();
            action.Invoke();
        }
    }

    /// <summary>
    /// Shows exactly one page container, then refreshes the home, both profile and driver manager
    /// pages whatever the target; a page-specific refresh queued after this runs on top.
    /// </summary>
    private void UpdateBookmarksAndPageVisibility(MapPage page)
    {
        Debug.Log("UpdateBookmarksAndPageVisibility: " + page);
        folderBookmarks.UpdateBookmarks(page);
        homePage.gameObject.SetActive(page == MapPage.HOME);
        characterManagerPage.gameObject.SetActive(page == MapPage.CHARACTER_MANAGER);
        characterProfilePage.gameObject.SetActive(page == MapPage.CHARACTER_PROFILE);
        carProfilePageManager.gameObject.SetActive(page == MapPage.VEHICLE_PROFILE);
        raceManagerPage.gameObject.SetActive(page == MapPage.RACE_MANAGER);
        shopPage.gameObject.SetActive(page == MapPage.SHOP);

        homePage.UpdateHomePage();
        carProfilePageManager.UpdateProfilePage(true);
        characterProfilePage.UpdateProfilePage(true);
        characterManagerPage.UpdateDrivers();
    }

    /// <summary>
    /// Sets _isFolderOpened as the trigger fires, before the animation plays. The trigger strings
    /// must match the Animator's parameter names.
    /// </summary>
    private void AnimateFolderPopup(AnimationList animationType)
    {
        switch (animationType)
        {
            case AnimationList.NOTHING_TO_COVERED:
                _isFolderOpened = true;
                animator.SetTrigger("Nothing to Covered");
                break;
            case AnimationList.COVERED_TO_NOTHING:
                _isFolderOpened = false;
                animator.SetTrigger("Covered to Nothing");
                break;
            case AnimationList.COVERED_TO_OPENED:
                _isFolderOpened = true;
                animator.SetTrigger("Covered to Opened");
                break;
            case AnimationList.OPENED_TO_COVERED:
                _isFolderOpened = false;
                animator.SetTrigger("Opened to Covered");
                break;
        }
    }
}
