/*
 * Map pin for one race or one event. Render binds one instance, clears the other, picks the icon
 * from the marker type and the cover sprites from the instance's difficulty, then activates the
 * object; Clear unbinds both and hides the pin. As a tooltip source it passes itself, so the
 * tooltip can read the bound instance and type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class MapMarker : AbstractTooltipComponent
{
    [Header("Pin Icons")]
    [SerializeField]
    protected Sprite pinIconSpeed;
    [SerializeField]
    protected Sprite pinIconFreeFall;
    [SerializeField]
    protected Sprite pinIconEvent;
    [SerializeField]
    protected Sprite pinIconFishing;
    [SerializeField]
    protected Sprite pinIconBoss;

    [Header("Marker Covers")]
    [SerializeField]
    protected Sprite pinCoverEasyOn;
    [SerializeField]
    protected Sprite pinCoverEasyOff;
    [SerializeField]
    protected Sprite pinCoverMediumOn;
    [SerializeField]
    protected Sprite pinCoverMediumOff;
    [SerializeField]
    protected Sprite pinCoverHardOn;
    [SerializeField]
    protected Sprite pinCoverHardOff;

    [Header("References")]
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Image cover;

    [Header("Pin Types")]
    [SerializeField]
    protected List<MapMarkerType> whitelist;
    [SerializeField]
    protected List<MapMarkerType> blacklist;

    [Header("Data")]
    public RaceInstance raceInstance = null;
    public EventInstance eventInstance = null;
    public MapMarkerType type = MapMarkerType.EVENT;

    /// <summary>
    /// A bound race or event makes this return false before either list is checked; after that a
    /// non-empty whitelist decides alone and the blacklist is ignored. Example: whitelist [BOSS]
    /// and blacklist [BOSS] gives true for BOSS.
    /// </summary>
    public bool IsThisAllowed(MapMarkerType type)
    {
        if (raceInstance != null)
        {
            return false;
        }

        if (eventInstance != null)
        {
            return false;
        }

        if (whitelist.Count > 0)
        {
            return whitelist.Contains(type);
        }

        if (blacklist.Count > 0)
        {
            return !blacklist.Contains(type);
        }

        return true;
    }

    public void Render(RaceInstance raceInstance)
    {
        // Clear also deactivates the object; RenderPin activates it again at its end.
        Clear();

        this.raceInstance = raceInstance;
        RenderPin(MapMarkerType.RACE);
    }

    public void Render(EventInstance eventInstance)
    {
        Clear();

        this.eventInstance = eventInstance;
        RenderPin(MapMarkerType.EVENT);
    }

    public void Clear()
    {
        this.raceInstance = null;
        this.eventInstance = null;

        gameObject.SetActive(false);
    }

    private void RenderPin(MapMarkerType type)
    {
        this.type = type;

        switch (type)
        {
            case MapMarkerType.RACE:
                icon.sprite = pinIconSpeed;
                break;
            case MapMarkerType.EVENT:
                icon.sprite = pinIconEvent;
                break;
            case MapMarkerType.FISHING:
                icon.sprite = pinIconFishing;
                break;
            case MapMarkerType.BOSS:
                icon.sprite = pinIconBoss;
                break;
        }

        SpriteState spriteState = new SpriteState();
        // Defaults to EASY. Because Render clears first, only one of the two instances is set, so
        // only one of these checks applies.
        MapMarkerDifficulty difficulty = MapMarkerDifficulty.EASY;
        if (raceInstance != null)
        {
            difficulty = raceInstance.difficulty;
        }
        if (eventInstance != null)
        {
            difficulty = eventInstance.difficulty;
        }

        switch (difficulty)
        {
            case MapMarkerDifficulty.EASY:
                cover.sprite = pinCoverEasyOff;
                // The off sprite is the resting look, and the on sprite becomes the button's
                // highlighted state, so hovering swaps to it.
                spriteState.highlightedSprite = pinCoverEasyOn;
                break;
            case MapMarkerDifficulty.MEDIUM:
                cover.sprite = pinCoverMediumOff;
                spriteState.highlightedSprite = pinCoverMediumOn;
                break;
            case MapMarkerDifficulty.HARD:
                cover.sprite = pinCoverHardOff;
                spriteState.highlightedSprite = pinCoverHardOn;
                break;
        }

        // Needs a Button on this object; the new SpriteState leaves the pressed, selected and
        // disabled sprites unset.
        GetComponent<Button>().spriteState = spriteState;

        gameObject.SetActive(true);
    }

    override protected object GetTooltipData()
    {
        // Returning the marker itself lets the tooltip renderer read raceInstance, eventInstance
        // and type.
        return this;
    }
}
