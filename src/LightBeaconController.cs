/*
 * Plain data: a lane index defaulting to -1 and a consumable flag.
 */
using UnityEngine;

public class LightBeaconController : MonoBehaviour
{
    public int laneIndex = -1;
    public bool isConsumable = false;
}
