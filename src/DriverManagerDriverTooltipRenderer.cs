/*
 * Fills a driver tooltip from a CharacterInstance. The title is the name, and the details line
 * joins level, an "Elite" tag when the character is elite, and the unit type description. HP and
 * XP each get a fill bar and a "current / max" text. Data of any other type leaves every field
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriverManagerDriverTooltipRenderer : TooltipRenderer
{
    [SerializeField]
    protected Text title;
    [SerializeField]
    protected Text details;
    [SerializeField]
    protected Image hpBar;
    [SerializeField]
    protected Text hpValues;
    [SerializeField]
    protected Image xpBar;
    [SerializeField]
    protected Text xpValues;

    public override void Render(object data)
    {
        CharacterInstance passenger = data as CharacterInstance;
        if (passenger != null)
        {
            title.text = passenger.getName();
            details.text = passenger.level.ToString() + (passenger.IsElite ? " Elite " : " ") + passenger.unitType.GetDescription();
            // The float casts make the fill a fraction, e.g. 30 of 40 HP gives 0.75 rather than
            // integer 0.
            hpBar.fillAmount = (float)passenger.RemainingHealth / (float)passenger.MaxHealth;
            hpValues.text = passenger.RemainingHealth + " / " + passenger.MaxHealth;
            // XP uses the same current-over-max fraction as HP.
            xpBar.fillAmount = (float)passenger.Experience / (float)passenger.MaxExperience;
            xpValues.text = passenger.Experience + " / " + passenger.MaxExperience;
        }
    }
}
