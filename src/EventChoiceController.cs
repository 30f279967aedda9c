/*
 * Renders one event choice row (its number, text and difficulty value) and wires clicks to the
 * callback it is given. A normal choice hooks this object's own Button and passes a null elite. An
 * elite choice spawns one EquipmentRenderer per non-null elite and hooks each renderer's Button,
 * so the callback receives that elite. The choice is kept in a field that the click closures read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EventChoiceController : MonoBehaviour
{
    [SerializeField]
    protected Text optionNumber;
    [SerializeField]
    protected Text optionDescription;
    [SerializeField]
    protected Text optionDiceValue;

    [SerializeField]
    protected GameObject eliteViews;
    [SerializeField]
    protected EquipmentRenderer elitePrefab;

    EventChoice choice;

    public void SetData(int index, EventChoice choice, UnityAction<EventChoice, CharacterInstance> onChoiceClick, CharacterInstance[] elites = null)
    {
        this.choice = choice;

        // Shows the 1-based index passed in as e.g. "2)".
        optionNumber.text = index + ")";
        optionDescription.text = choice.text;
        optionDiceValue.text = choice.dc.ToString();

        if (!choice.isEliteChoice)
        {
            AttachCallback(GetComponent<Button>(), onChoiceClick, null);
        }
        else
        {
            // Old elite views are cleared before the current elites are added.
            eliteViews.RemoveChildren();
            // For an elite choice, elites must not be null, since its Length is read here.
            for (int i = 0; i < elites.Length; i++)
            {
                CharacterInstance elite = elites[i];
                if (elite != null)
                {
                    EquipmentRenderer renderer = Instantiate(elitePrefab, eliteViews.transform);
                    renderer.Render(elite);

                    AttachCallback(renderer.GetComponent<Button>(), onChoiceClick, elite);
                }
            }
        }
    }

    void AttachCallback(Button button, UnityAction<EventChoice, CharacterInstance> onChoiceClick, CharacterInstance elite)
    {
        // The closure reads the choice field when clicked, so it passes whatever SetData stored
        // last.
        button.onClick.AddListener(delegate 
        {
            onChoiceClick(choice, elite);
        });
    }
}
