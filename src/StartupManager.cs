/*
 * On start, saved state is loaded through the game manager, and then the loading screen opens the
 * menu scene.
 */
using UnityEngine;

public class StartupManager : MonoBehaviour
{
    [SerializeField]
    protected GameManager gameManager;

    [SerializeField]
    protected LoadingScreenManager loadingScreenManager;

    private void Start()
    {
        gameManager.Load();

        loadingScreenManager.StartupGame(GameScenes.MENU);
    }

    private void Update()
    {
    }
}
