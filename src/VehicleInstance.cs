/*
 * A serializable vehicle whose maximum health is the vehicle base value plus its core health
 * trait, capped at TraitEntry.MAX_LEVEL.
 */
using System;

[Serializable]
public class VehicleInstance : CharacterOrVehicleInstance
{
	override public uint MaxHealth // override only for vehicle.
	{
		get
		{
			TraitSet combinedTraits = GetCombinedTraits();
			return GameDataProvider.BASE_HP_VEHICLE + UnityExtension.Min(combinedTraits.GetValue(CoreTrait.CORE_HEALTH.GetDescription()), TraitEntry.MAX_LEVEL);
		}
	}
}
