/*
 * Keeps serialized references to the image and text label that show an ability's icon and key.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityIconRenderer : MonoBehaviour
{
    [SerializeField] protected Image abilityIcon;
    [SerializeField] protected Text abilityKey;

    public void Render(CoreTrait abilityType, string key = "")
    {
    }
}
