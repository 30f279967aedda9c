using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scenes "Startup" and "Menu", built as their layouts hold them.</summary>
public static class StartupScenes
{
    /// <summary>GameManager and LoadingScreenManager on one object, which StartupGame keeps alive;
    /// StartupManager gets both by wiring.</summary>
    public static void BuildStartup(Assets assets)
    {
        Wiring.Root("GameManager", typeof(GameManager), typeof(LoadingScreenManager));
        Wiring.Root("StartupManager", typeof(StartupManager));
    }

    /// <summary>One button for the sample profile's slot and a quit button.</summary>
    public static void BuildMenu(Assets assets)
    {
        var menu = Wiring.Root("MainMenu", typeof(MainMenu));
        var slot = Wiring.SoundButton(menu, "Slot 0", null, "Sample profile");
        var quit = Wiring.SoundButton(menu, "Quit", null, "Quit");
        Wiring.OnClick(quit, quit.gameObject.AddComponent<CloseTheGame>().QuitGame);
        Wiring.Set(menu.GetComponent<MainMenu>(), "buttons", new List<Button> { slot });
    }
}
