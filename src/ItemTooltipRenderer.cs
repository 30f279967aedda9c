using UnityEngine;
using UnityEngine.UI;

public class ItemTooltipRenderer : TooltipRenderer
{
    [SerializeField]
    protected Text title;
    [SerializeField]
    protected Text description;

    /// <summary>
    /// Input that is not an ItemInstance is ignored and the tooltip keeps its previous text.
    /// </summary>
    public override void Render(object data)
    {
        ItemInstance item = data as ItemInstance;
        if (item != null)
        {
            title.text = item.getName();
            description.text = item.GetDescription();
        }
    }
}
