/*
 * Shows one trait row as a label plus a die face and a background chosen by level. The six dice
 * sprites and six color sprites are paired by level.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class TraitEntryView : MonoBehaviour
{
    [SerializeField]
    protected Text label;
    
    [SerializeField]
    protected Image background;
    
    [SerializeField]
    protected Image number;

    [Space]
    [SerializeField]
    protected Sprite dice1;
    [SerializeField]
    protected Sprite dice2;
    [SerializeField]
    protected Sprite dice3;
    [SerializeField]
    protected Sprite dice4;
    [SerializeField]
    protected Sprite dice5;
    [SerializeField]
    protected Sprite dice6;

    [Space]
    [SerializeField]
    protected Sprite color1;
    [SerializeField]
    protected Sprite color2;
    [SerializeField]
    protected Sprite color3;
    [SerializeField]
    protected Sprite color4;
    [SerializeField]
    protected Sprite color5;
    [SerializeField]
    protected Sprite color6;

    public void Render(string name, int level)
    {
        label.text = name;
        
        // Levels 1 through 6, the same range as TraitEntry.MAX_LEVEL, pick the matching die and
        // color. Any other level, such as 0 or 7, sets both images to null, so only the label is
        // left.
        switch (level)
        {
            case 1:
                SetDice(dice1, color1);
                break;
            case 2:
                SetDice(dice2, color2);
                break;
            case 3:
                SetDice(dice3, color3);
                break;
            case 4:
                SetDice(dice4, color4);
                break;
            case 5:
                SetDice(dice5, color5);
                break;
            case 6:
                SetDice(dice6, color6);
                break;
            default:
                SetDice(null, null);
                break;
        }
    }

    private void SetDice(Sprite dice, Sprite color)
    {
        background.sprite = color;
        number.sprite = dice;
    }
}
