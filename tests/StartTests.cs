/*
 * Checks the start of the game through Play: startup ends in the Menu with a save file written and
 * only profile slot 0 filled; the slot button plays its sounds and opens the Map with that
 * profile's cash and infamy; and a run of commands reports a missing object but stops at Quit.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void StartupLoadsTheProfilesSavesAndOpensTheMenu()
    {
        string output = Play.Start() + Play.Run("show");

        Assert.Equal("Menu", EngineHost.SceneName);
        // The show listing indents each child two spaces under its parent.
        Assert.Contains("MainMenu\n  Slot 0\n    Text \"Sample profile\"\n  Quit\n", output);
        Assert.True(File.Exists(Path.Combine(Play.SavesDir, "Saves.save")));
        var gameManager = Object.FindObjectOfType<GameManager>();
        Assert.NotNull(gameManager.GetAllProfiles()[0]);
        Assert.Null(gameManager.GetAllProfiles()[1]);
    }

    [Fact]
    public void SlotButtonSelectsTheSampleProfileAndLoadsTheMap()
    {
        Play.Start();
        var slot = Play.Find<Button>("MainMenu/Slot 0");
        var sounds = slot.GetComponent<AudioSource>();

        Play.Run("hover MainMenu/Slot 0", "click MainMenu/Slot 0");

        // Hover and click each play their own clip, in that order.
        Assert.Equal(new[] { "over", "click" }, sounds.played.ConvertAll(c => c.name));
        Assert.Equal("Map", EngineHost.SceneName);
        Assert.False(slot.interactable);
        var gameManager = Object.FindObjectOfType<GameManager>();
        Assert.Same(gameManager.GetAllProfiles()[0], gameManager.GetCurrentProfile());
        var mapManager = Object.FindObjectOfType<MapManager>();
        Assert.Equal("12", Wiring.Get<Text>(mapManager, "uiCashTextField").text);
        Assert.Equal("23", Wiring.Get<Text>(mapManager, "uiInfamyTextField").text);
    }

    [Fact]
    public void QuitButtonEndsTheHostAndAMissingObjectIsReported()
    {
        Play.Start();

        string output = Play.Run("click Nowhere/Button", "click MainMenu/Quit", "show");

        Assert.Contains("no object: Nowhere/Button", output);
        Assert.True(EngineHost.QuitRequested);
        // Quit ends the command run, so the later show never executes.
        Assert.DoesNotContain("> show", output);
    }
}
