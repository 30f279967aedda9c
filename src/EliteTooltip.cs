/*
 * Tooltip for an elite slot. A CharacterInstance shows its name and a fixed greeting; any other
 * data, including null, shows a vacancy message.
 */
using UnityEngine;
using UnityEngine.UI;

public class EliteTooltip : TooltipRenderer
{
    [SerializeField] protected Text title;
    [SerializeField] protected Text bark;

    public override void Render(object data)
    {
        CharacterInstance characterInstance = data as CharacterInstance;
        if (characterInstance != null)
        {
            title.text = characterInstance.getName();
            bark.text = "Hey boss! I'm honored to be one of your favorites!";
        }
        else
        {
            title.text = "Vacancy";
            bark.text = "Go to the Driver Manager and promote one of your drivers!";
        }
    }
}
