/*
 * Base for tooltip views that draw whatever data object they are given, with access to the game
 * data provider.
 */
using UnityEngine;

public abstract class TooltipRenderer : MonoBehaviour
{
    [SerializeField] protected GameDataProvider gameDataProvider;

    public abstract void Render(object data);
}
