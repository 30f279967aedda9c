/*
 * Base for props that can be stretched to a width in units.
 */
using UnityEngine;

public abstract class EnvironmentStretcheableProp : MonoBehaviour
{
    public abstract void SetWidthInUnits(float requiredWidthInUnits);

    public abstract float GetRealWidthInUnits();
}
