/*
 * A serializable character whose maximum health adds its capped health traits to the character
 * base value.
 */
using System;

[Serializable]
public class CharacterInstance : CharacterOrVehicleInstance
{
	public UnitType unitType = UnitType.HOBO;
	public Gender gender = Gender.MAN;
	public SkinColor skinColor = SkinColor.WHITE;
	public string skinColorVariation = "";
	public bool IsElite = true;

	public int level = 13;
	public uint Experience = 17;
	public uint Loyalty = 5;

	public int MaxExperience
	{
		get
		{
			return 20;
		}
	}

	public uint MaxLoyalty
	{
		get
		{
			return 10;
		}
	}

	override public uint MaxHealth  // override only for character.
	{
		get
		{
			TraitSet combinedTraits = GetCombinedTraits();
			// Each trait is capped at TraitEntry.MAX_LEVEL on its own, so core health and
			// "healthy" together can add up to twice that cap; the value is recomputed from
			// equipment and temporary traits on every read.
			return GameDataProvider.BASE_HP_CHARACTER + UnityExtension.Min(combinedTraits.GetValue(CoreTrait.CORE_HEALTH.GetDescription()), TraitEntry.MAX_LEVEL) + UnityExtension.Min(combinedTraits.GetValue("healthy"), TraitEntry.MAX_LEVEL);
		}
	}
}
