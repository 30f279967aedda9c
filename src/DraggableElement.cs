/*
 * Lets the player drag a map panel with the pointer, re-clamping its position after each drag
 * step. On Start it clamps once and, if an initial target is set, shifts the map so that target
 * sits at the screen centre. The pointer enter, exit, down, up and click handlers only set the
 * isOver and isDown flags.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableElement : MonoBehaviour, IDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [SerializeField]
    protected RectTransform mapSize;
    [SerializeField]
    protected GameObject initialTarget;

    bool isOver = false;
    bool isDown = false;

    // Start is called before the first frame update
    void Start()
    {
        ClampMapToScreen();
        if(initialTarget != null) CenterToMapElement(initialTarget);
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        isOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOver = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        isDown = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // delta is the pointer movement since the previous drag event, in screen pixels.
        transform.position += (Vector3)eventData.delta;
        ClampMapToScreen();
    }

    /// <summary>
    /// Clamps x between Screen.width minus the map width and 0, and y likewise; e.g. a
    /// 3000-pixel-wide map on a 1920-pixel screen allows x from -1080 to 0.
    /// </summary>
    public void ClampMapToScreen()
    {
        Vector2 pos = new Vector2()
        {
            x = Mathf.Clamp(transform.position.x, Screen.width - mapSize.sizeDelta.x, 0),
            y = Mathf.Clamp(transform.position.y, Screen.height - mapSize.sizeDelta.y, 0)
        };
        transform.position = pos;
    }

    public void CenterToMapElement(GameObject target)
    {
        // Moves the map by the offset from the target to the screen centre; Screen.width / 2 is
        // integer division, and the result is not clamped.
        transform.position += -target.transform.position + new Vector3(Screen.width / 2, Screen.height / 2);
    }
}
