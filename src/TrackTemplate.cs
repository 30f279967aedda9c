/*
 * A ScriptableObject asset that holds the settings for building a track: layer spacing, spawn
 * chances and prefabs for background and foreground props, start and finish props, obstacle boxes,
 * a segment curve per slope, track textures and tire-track sprites. Its methods map a TrackType to
 * a random pick, a curve or a texture list, falling back to the flat or normal entries for any
 * type they don't name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Data", menuName = "Track Template", order = 2)]
public class TrackTemplate: ScriptableObject {

    /// <summary>
    /// This list is static, so all template assets share it, and getRandomSegmentType only draws
    /// from these three types. Start and finish segments never come from it.
    /// </summary>
    public static List<TrackType> RANDOM_TRACK_TYPES = new List<TrackType> {
        TrackType.FLAT, 
        TrackType.SLANTED_UP, 
		TrackType.SLANTED_DOWN 	
	};

    public float layerSpacing = 1f;

    [Header("Spawnable Prop Prefabs Last Layer")]
    public float chanceToSpawnLastLayer = 0f;
    public List<GameObject> spawnablePrefabsLastLayer;

    [Header("Spawnable Prop Prefabs Front Layers")]
    public float chanceToSpawnFrontLayer = 0f;
    public List<Sprite> spawnablePrefabsFrontLayers;

    [Header("Spawnable Prop Start & Finish")]
    public GameObject spawnableStartPrefab;
    public GameObject spawnableFinishPrefab;

    [Header("Obstacle Spawning")]
    public float chanceForBox = 0.05f;
    public float chanceForSpecialBox = 0.05f;
    public GameObject boxPrefab;
    public GameObject specialBoxPrefab;

    [Header("Track Curves")]
    public TrackSegmentCurve trackNormalFlat;
    public TrackSegmentCurve trackNormalUp;
    public TrackSegmentCurve trackNormalDown;

    [Header("Track Textures")]
    public List<Sprite> trackNormalTextures;
    public List<Sprite> trackNormalStartTexture;
    public List<Sprite> trackNormalFinishTexture;

    [Header("Tire Tracks")]
    public List<Sprite> playerTireTracksNormal;
    public List<Sprite> playerTireTracksShortcut;
    public List<Sprite> npcTireTracksNormal;
    public List<Sprite> npcTireTracksShortcut;

    public float trackSegmentHeight = 0f;

    public TrackType getRandomSegmentType()
	{
		// RandomItem is an extension on the list; the result is one of the three types above.
		return RANDOM_TRACK_TYPES.RandomItem();
	}

    public List<Sprite> GetTexturesFromTrackType(TrackType trackType) {
		// Only START_LINE and FINISH_LINE have their own sprite lists. Every other type, including
		// both slants, gets trackNormalTextures.
		switch(trackType)
		{
			case TrackType.START_LINE: return trackNormalStartTexture;
            case TrackType.FINISH_LINE: return trackNormalFinishTexture;
		}
        return trackNormalTextures;
	}

    public TrackSegmentCurve GetCurveFromTrackType(TrackType trackType) {
		// Any type other than the two slants falls back to the flat curve, START_LINE and
		// FINISH_LINE included.
		switch(trackType)
		{
			case TrackType.SLANTED_UP: 		return trackNormalUp;
			case TrackType.SLANTED_DOWN: 	return trackNormalDown;
		}
        return trackNormalFlat;
	}
}
