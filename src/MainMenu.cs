/*
 * Binds each menu button to a save profile. A click selects that profile, disables all buttons and
 * loads the map scene through the scene's LoadingScreenManager. Button i uses the profile at index
 * i from GetAllProfiles, so there must be at least as many profiles as buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField]
    protected List<Button> buttons;

    private GameManager gameManager;

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        if (gameManager == null)
        {
            gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            gameManager.SelectProfile(0);
        }

        List<PlayerProfileModel> profiles = gameManager.GetAllProfiles();
        for (int i = 0; i < buttons.Count; i++)
        {
            PlayerProfileModel profile = profiles[i];
            // profile is declared inside the loop, so each listener captures its own profile.
            buttons[i].onClick.AddListener(() => LoadOrContinueProfile(profile.saveSlot));
        }
    }

    public void LoadOrContinueProfile(int index)
    {
        gameManager.SelectProfile(index);

        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].interactable = false;
        }

        LoadingScreenManager loadingScreenManager = FindObjectOfType<LoadingScreenManager>();
        loadingScreenManager.LoadScene(GameScenes.MAP);
    }
}
