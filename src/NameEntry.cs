/*
 * Serializable data holder pairing a name with lists of genders and unit types.
 */
using System.Collections.Generic;

[System.Serializable]
public class NameEntry
{
    public string name = "";
    public List<Gender> genders = new List<Gender>();
    public List<UnitType> types = new List<UnitType>();
}
