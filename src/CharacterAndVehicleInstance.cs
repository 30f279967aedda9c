/*
 * Groups one vehicle with its driver, shotgun and support characters as a single serializable
 * record.
 */
using System;

[Serializable]
public class CharacterAndVehicleInstance
{
	public VehicleInstance vehicleInstance;
	public CharacterInstance driverInstance;
	public CharacterInstance shotgunInstance;
	public CharacterInstance supportInstance;
}
