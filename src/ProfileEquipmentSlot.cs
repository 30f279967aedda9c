/*
 * Holds a slot value, label and image on an object that also needs Image and Toggle.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Toggle))]
public class ProfileEquipmentSlot : MonoBehaviour
{
    public EquipmentSlot equipmentSlot;

    public Text label;

    public Image activatedImage;
}
