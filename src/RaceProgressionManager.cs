using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaceProgressionManager : MonoBehaviour
{
    [SerializeField] protected Image progressBar = null;
    [SerializeField] protected RectTransform playerMarker = null;
    [SerializeField] protected Image npcMarkerPrefab = null;
    [SerializeField] protected Text playerPosition = null;
    private List<RectTransform> npcMarkers = new List<RectTransform>();

    public void Initialize(int nrOfNpcs)
    {
        for (int i = 0; i < nrOfNpcs; i++)
        {
            Image newMarker = GameObject.Instantiate(npcMarkerPrefab, playerMarker.parent);
            npcMarkers.Add(newMarker.rectTransform);
        }
    }

    public void UpdateDrivers(float playerProgress, List<float> npcProgress)
    {
        List<float> combinedList = new List<float>(npcProgress);
        combinedList.Add(playerProgress);
        // The values are the share of the track still to drive, so the ascending sort puts the
        // leader first and IndexOf + 1 is the place; ties resolve to the first equal entry.
        combinedList.Sort();

        playerPosition.text = (combinedList.IndexOf(playerProgress)+1).ToString();

        progressBar.fillAmount = playerProgress;

        float width = progressBar.rectTransform.rect.width;

        // Markers move right to left: progress 0 sits at the full width, 1 at zero. With width 400
        // and progress 0.25 the marker lands at 300.
        playerMarker.anchoredPosition = new Vector2(width * (1-playerProgress), 0);

        // Assumes npcProgress is in the same order as the markers and has at least as many
        // entries.
        for (int i = 0; i < npcMarkers.Count; i++)
        {
            npcMarkers[i].anchoredPosition = new Vector2(width * (1-npcProgress[i]), 0);
        }
    }
}
