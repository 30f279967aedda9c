/*
 * Rebuilds the bookmark strip: one tab per entry of MapManager.MAP_PAGES, in that order, then an
 * exit tab that quits the application. The current page gets the plain active prefab. Every other
 * page gets a button that asks folderPopupManager to turn to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FolderBookmarks : MonoBehaviour
{
    [SerializeField] protected GameDataProvider gameDataProvider = default(GameDataProvider);
    [SerializeField] protected FolderPopupManager folderPopupManager = default(FolderPopupManager);
    [SerializeField] protected GameObject activeBookmark = default(GameObject);
    [SerializeField] protected Button inactiveBookmark = default(Button);
    [SerializeField] protected Button exitBookmark = default(Button);

    public void UpdateBookmarks(MapPage targetPage)
    {
        gameObject.RemoveChildren();
        GameObject newObject;
        foreach (MapPage mapPage in MapManager.MAP_PAGES)
        {
            if (mapPage == targetPage)
            {
                newObject = Instantiate(activeBookmark, transform);
            }
            else
            {
                newObject = Instantiate(inactiveBookmark.gameObject, transform);
                AddListenerToPage(newObject.GetComponent<Button>(), mapPage);
            }
            // Both prefabs need a Text among their children to hold the page title.
            newObject.GetComponentInChildren<Text>().text = gameDataProvider.getMapPageTitle(mapPage);
        }
        newObject = Instantiate(exitBookmark, transform).gameObject;
        newObject.GetComponent<Button>().onClick.AddListener(() => Application.Quit());
    }

    private void AddListenerToPage(Button button, MapPage mapPage)
    {
        button.onClick.AddListener( () => folderPopupManager.TurnToPage(mapPage));
    }
}
