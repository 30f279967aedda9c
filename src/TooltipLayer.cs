/*
 * Removes every child of this object on Awake, so the tooltip layer starts empty.
 */
using UnityEngine;

public class TooltipLayer : MonoBehaviour
{
    private void Awake()
    {
        gameObject.RemoveChildren();
    }
}
