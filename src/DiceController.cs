/*
 * Shows a die value by writing it to the number text when one is assigned, and clears the number
 * image's sprite when the value is 0; EventManager renders 0 for dice that carry no bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceController : MonoBehaviour
{
    [SerializeField]
    protected GameDataProvider gameDataProvider;
    [SerializeField]
    protected Image background;
    [SerializeField]
    protected Image numberImage;
    [SerializeField]
    protected Text numberText;

    public void Render(int value)
    {
        if (numberText != null)
        {
            numberText.text = value.ToString();
        }
        if ((numberImage != null) && (value == 0))
        {
            numberImage.sprite = null;
        }
    }
}
