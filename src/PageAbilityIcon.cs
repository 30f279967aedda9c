/*
 * Shows one trait as an ability icon, using the higher of the driver's and vehicle's levels. A
 * level of zero or less hides the icon, background, foreground and label and shows the disabled
 * image. Otherwise the icon comes from the game data and the background from the trait's vehicle
 * slot. PageAbilityIconTooltip reads the stored name and level back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageAbilityIcon : MonoBehaviour
{
    [SerializeField]
    protected GameDataProvider gameDataProvider;
    [SerializeField]
    protected Sprite driverBackground;
    [SerializeField]
    protected Sprite shotgunBackground;
    [SerializeField]
    protected Sprite operatorBackground;

    [SerializeField]
    protected Image disabled;
    [SerializeField]
    protected Image background;
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Image foreground;
    [SerializeField]
    protected Text label;
    [SerializeField]
    protected Text key;
    [SerializeField]
    protected Image leftArrow;
    [SerializeField]
    protected Image rightArrow;

    public string traitKeyname = null;
    public int traitLevel = 0;

    public void Render(string trait, int driverValue, int vehicleValue, string keyValue = "")
    {
        // Max is an extension call; driver 2 and vehicle 3 gives 3.
        int value = driverValue.Max(vehicleValue);

        // Stored even when the level is 0, so the tooltip still has data for a hidden icon.
        traitKeyname = trait;
        traitLevel = value;

        bool disable = !(value > 0);
        if (!disable)
        {
            // Sprites change only when the icon is shown, so a disabled icon keeps the sprites it
            // had before.
            icon.sprite = gameDataProvider.GetSprite(trait);

            switch (TraitSet.GetCategory(trait))
            {
                case VehicleSlot.WHEELS:
                    background.sprite = driverBackground;
                    break;
                case VehicleSlot.SHOTGUN:
                    background.sprite = shotgunBackground;
                    break;
                case VehicleSlot.SUPPORT:
                    background.sprite = operatorBackground;
                    break;
                case VehicleSlot.NONE:
                default:
                    background.sprite = null;
                    break;
            }
        }

        if (disabled != null) { disabled.enabled = disable; }
        icon.enabled = !disable;
        background.enabled = !disable;
        foreground.enabled = !disable;
        label.enabled = !disable;

        // The text is set even when the label is hidden.
        label.text = "Lvl: " + value;

        if (key != null) { key.text = keyValue; }
        // The left arrow shows when the driver's value is higher and the right arrow when the
        // vehicle's is; equal values show neither.
        if (leftArrow != null) { leftArrow.enabled = driverValue > vehicleValue; }
        if (rightArrow != null) { rightArrow.enabled = driverValue < vehicleValue; }
    }
}
