/*
 * Shows a tooltip while the pointer is over a UI element. On pointer enter it spawns a copy of the
 * serialized renderer prefab under the scene's TooltipLayer, hands it whatever the subclass
 * returns from GetTooltipData, and then keeps it pinned to this object's position each frame.
 * Pointer exit, disable, destroy, quit and the object going inactive all remove it through
 * KillTooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class AbstractTooltipComponent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private TooltipRenderer tooltipInstance;
    private TooltipLayer tooltipLayer;

    [SerializeField]
    protected TooltipRenderer tooltipPrefab;

    abstract protected object GetTooltipData();

    private void Awake()
    {
        tooltipLayer = GameObject.FindObjectOfType<TooltipLayer>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Removing any earlier tooltip first means a repeated enter never leaves a second copy
        // behind, so each component has at most one.
        KillTooltip();
        if (tooltipLayer != null)
        {
            if (tooltipPrefab != null)
            {
                object data = GetTooltipData();
                if (data != null)
                {
                    tooltipInstance = Instantiate(tooltipPrefab, tooltipLayer.transform);
                    // Calling Update here places the new tooltip at this object's position before
                    // it renders, instead of a frame later.
                    Update();
                    tooltipInstance.Render(data);
                }
            }
        }
        else
        {
            throw new System.Exception("Either TooltipLayer does not exist, or Awake was not triggered, prolly cause subclass overrided it");
        }
    }

    private void Update()
    {
        if (tooltipInstance != null)
        {
            tooltipInstance.transform.position = gameObject.transform.position;

            if (!gameObject.activeInHierarchy)
            {
                KillTooltip();
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        KillTooltip();
    }

    protected void KillTooltip()
    {
        if (tooltipInstance != null)
        {
            Destroy(tooltipInstance.gameObject);
            // Nulling the field lets Update skip work and stops a later call from destroying the
            // same object again.
            tooltipInstance = null;
        }
    }

    private void OnDestroy()
    {
        KillTooltip();
    }

    private void OnDisable()
    {
        KillTooltip();
    }

    private void OnApplicationQuit()
    {
        KillTooltip();
    }

    private void OnMouseExit()
    {
        KillTooltip();
    }
}
