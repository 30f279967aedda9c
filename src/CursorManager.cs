/*
 * Switches the system cursor between normal, hover, pressed and disabled textures from Unity mouse
 * callbacks, all using the shared hotspot. Any state without its own texture shows the normal one.
 * Awake applies the normal cursor at start.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour
{
    [SerializeField] protected Texture2D normal;
    [SerializeField] protected Texture2D over;
    [SerializeField] protected Texture2D down;
    [SerializeField] protected Texture2D disabled;

    public Vector2 hotspot = Vector2.zero;

    private void Awake()
    {
        OnMouseExit();
    }

    public void OnMouseOver()
    {
        Cursor.SetCursor(GetSafeTexture(over), hotspot, CursorMode.Auto);
    }

    public void OnMouseExit()
    {
        // Uses normal directly, with no fallback, since normal is the fallback for every other
        // state.
        Cursor.SetCursor(normal, hotspot, CursorMode.Auto);
    }

    public void OnMouseDown()
    {
        Cursor.SetCursor(GetSafeTexture(down), hotspot, CursorMode.Auto);
    }

    public void OnMouseDisabled()
    {
        Cursor.SetCursor(GetSafeTexture(disabled), hotspot, CursorMode.Auto);
    }

    private Texture2D GetSafeTexture(Texture2D priority)
    {
        // Unity object truthiness makes an unassigned or destroyed texture fall back to normal.
        return priority ? priority : normal;
    }
}
