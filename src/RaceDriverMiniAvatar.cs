/*
 * Holds a driver's equipment renderer and health text for other code to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceDriverMiniAvatar : MonoBehaviour
{
    public EquipmentRenderer equipmentRenderer;
    public Text healthtext;
}
