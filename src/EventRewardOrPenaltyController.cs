/*
 * Holds one reward row's label and its optional icons and renderers; EventManager activates the
 * one matching each reward type and sets the label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventRewardOrPenaltyController : MonoBehaviour
{
    public Text label;
    //item
    public EquipmentRenderer itemRenderer;
    //driver
    public EquipmentRenderer driverRenderer;
    //car
    public EquipmentRenderer carRenderer;
    //cash
    public GameObject cash;
    //infamy
    public GameObject infamy;
    //time
    public GameObject time;
    //race
    public GameObject racePin;
    //event
    public GameObject eventPin;
}
