/*
 * Closes SerializableHashSet over VehicleInstance as a concrete serializable type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HashSetVehicleInstance : SerializableHashSet<VehicleInstance>
{
	public HashSetVehicleInstance() : base() { }
}
