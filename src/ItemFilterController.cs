using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lists items as views in its container. The view prefab needs a Button; clicking it hands the
/// item and its view to the pick callback.
/// </summary>
public class ItemFilterController : MonoBehaviour
{
    [SerializeField] protected GameObject container;
    [SerializeField] protected EquipmentRenderer itemViewPrefab;

    public void Clear()
    {
        container.RemoveChildren();
    }

    public void Render(List<ItemInstance> items, UnityAction<ItemInstance, EquipmentRenderer> onPick)
    {
        Clear();
        foreach (ItemInstance item in items)
        {
            EquipmentRenderer view = Instantiate(itemViewPrefab, container.transform);
            view.RenderItem(item);
            view.GetComponentInChildren<Button>().onClick.AddListener(() => onPick(item, view));
        }
    }
}
