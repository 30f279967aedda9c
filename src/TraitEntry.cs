/*
 * Serializable definition of one trait. The shop page reads name, description and displaySort from
 * it, showing the vehicle traits whose description is "origin", ordered by displaySort.
 */
using System;
using UnityEngine;

[Serializable]
public class TraitEntry
{
    public static uint MAX_LEVEL = 6;

    public string uid = "";
    public string name = "";
    public string description = "";
    public string[] conflictsWith = new string[] { };
    public UnitType[] unitTypes = new UnitType[] { };
    public bool canSpawnOnCharacter = false;
    public bool canSpawnOnSwag = false;
    public bool canSpawnOnVehicle = false;
    public bool canSpawnOnPart = false;
    public bool isUpgradeable = false;
    public bool isCore = false; // the origin traits you are borned with.
    public int displaySort = 0;
}
