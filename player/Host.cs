/*
 * Loads the game data and a generated track template once per process, and plays the player's
 * start-up role by registering the four scene builders and loading Startup. Assets.Load caches its
 * result in a static field, so later calls return that first instance. Each scene build runs
 * between Wiring.BeginScene and Wiring.WireScene. Every built scene raises a counter that
 * Commands.Step reads to tell that a load happened.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>The loaded assets: the game data and the track template, built once per process.</summary>
public class Assets
{
    public GameDataProvider GameData;
    public TrackTemplate TrackTemplate;

    static Assets loaded;

    public static Assets Load()
    {
        // The first Assets built is returned on every later call, so the data folder is read only
        // once.
        if (loaded != null) return loaded;
        var assets = new Assets();
        assets.GameData = ScriptableObject.CreateInstance<GameDataProvider>();
        GameDataImporter.Import(assets.GameData, DataFolder());
        assets.TrackTemplate = MakeTrackTemplate();
        return loaded = assets;
    }

    /// <summary>data/ next to the program, else the repository's data/ above it.</summary>
    static string DataFolder()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the program's folder: from repo/player/bin it tries repo/player/bin/data,
        // repo/player/data, then repo/data, stopping at the first that holds traits.txt. If none
        // does, data/ beside the program is returned even though it is absent.
        for (var d = dir; d != null; d = d.Parent)
        {
            var data = Path.Combine(d.FullName, "data");
            if (File.Exists(Path.Combine(data, "traits.txt"))) return data;
        }
        return Path.Combine(AppContext.BaseDirectory, "data");
    }

    static TrackSegmentCurve Curve(float from, float to)
    {
        var c = ScriptableObject.CreateInstance<TrackSegmentCurve>();
        // A straight ramp from "from" at 0 to "to" at 1: Curve(0, 1) rises and Curve(1, 0) falls.
        c.curve = new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));
        return c;
    }

    static TrackTemplate MakeTrackTemplate()
    {
        var t = ScriptableObject.CreateInstance<TrackTemplate>();
        t.trackNormalFlat = Curve(0, 0);
        t.trackNormalUp = Curve(0, 1);
        t.trackNormalDown = Curve(1, 0);
        t.trackSegmentHeight = 1f;
        t.layerSpacing = 1f;
        // 453 pixels at 100 per unit: the 4.53 units that RaceManager's tiling takes as one texture.
        t.trackNormalTextures = new System.Collections.Generic.List<Sprite> { Blank("track", 453, 100) };
        t.trackNormalStartTexture = new System.Collections.Generic.List<Sprite> { Blank("track start", 453, 100) };
        t.trackNormalFinishTexture = new System.Collections.Generic.List<Sprite> { Blank("track finish", 453, 100) };
        t.playerTireTracksNormal = new System.Collections.Generic.List<Sprite> { Blank("tire track") };
        t.playerTireTracksShortcut = new System.Collections.Generic.List<Sprite> { Blank("tire track") };
        t.npcTireTracksNormal = new System.Collections.Generic.List<Sprite> { Blank("tire track") };
        t.npcTireTracksShortcut = new System.Collections.Generic.List<Sprite> { Blank("tire track") };
        t.spawnablePrefabsFrontLayers = new System.Collections.Generic.List<Sprite> { Blank("prop") };
        t.spawnablePrefabsLastLayer = new System.Collections.Generic.List<GameObject>();
        return t;
    }

    /// <summary>
    /// An empty texture of w by h pixels, pivot at its centre; in world units it spans w divided by
    /// ppu, so 453 at 100 is 4.53.
    /// </summary>
    public static Sprite Blank(string name = "blank", int w = 100, int h = 100, float ppu = 100f)
    {
        var sprite = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), ppu);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// An empty clip that carries only its name.
    /// </summary>
    public static AudioClip Clip(string name = "clip")
    {
        var clip = new AudioClip();
        clip.name = name;
        return clip;
    }
}

/// <summary>Plays the part of the Unity player: registers the scenes and starts the first one.</summary>
public static class Host
{
    static int scenesBuilt;

    /// <summary>
    /// Counts scenes built since the process began; Commands.Step compares it before and after a
    /// frame.
    /// </summary>
    public static int ScenesBuilt => scenesBuilt;

    /// <summary>Registers every scene and loads Startup, then runs frames until the Menu has started.</summary>
    public static void Start(Assets assets)
    {
        // Removing before adding keeps a single subscription when Start runs again, so each built
        // scene is counted once.
        EngineHost.SceneBuilt -= OnSceneBuilt;
        EngineHost.SceneBuilt += OnSceneBuilt;
        Register("Startup", () => StartupScenes.BuildStartup(assets));
        Register("Menu", () => StartupScenes.BuildMenu(assets));
        Register("Map", () => MapScene.Build(assets));
        Register("Race", () => RaceScene.Build(assets));
        // The load is guarded, then Step follows the frames that build scenes, up to four.
        Commands.Guard(() => EngineHost.LoadSceneNow("Startup"));
        Commands.Step();
    }

    static void OnSceneBuilt(string name) => scenesBuilt++;

    static void Register(string scene, Action build)
    {
        EngineHost.RegisterScene(scene, () =>
        {
            // Every builder runs between BeginScene and WireScene, in that order.
            Wiring.BeginScene();
            build();
            Wiring.WireScene();
        });
    }

    /// <summary>Saves go to --saves DIR, else $GAME_SAVES, else saves/ next to the program.</summary>
    public static string SavesFolder(string[] args)
    {
        // "--saves" as the last argument, with no value after it, falls through to GAME_SAVES; an
        // empty variable counts as unset. The folder is created and returned as a full path.
        int i = Array.IndexOf(args, "--saves");
        string dir = i >= 0 && i + 1 < args.Length ? args[i + 1]
            : Environment.GetEnvironmentVariable("GAME_SAVES") is string env && env != "" ? env
            : Path.Combine(AppContext.BaseDirectory, "saves");
        Directory.CreateDirectory(dir);
        return Path.GetFullPath(dir);
    }
}
