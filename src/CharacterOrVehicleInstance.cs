using System;

[Serializable]
public class CharacterOrVehicleInstance
{
	/// <summary>
	/// A new uid is drawn for every instance, including ones created before deserialization
	/// overwrites it.
	/// </summary>
	public string uid = Guid.NewGuid().ToString();
	public string nickname = "";

	public TraitSet characterTraits = new TraitSet();
	public DictionaryEquipmentSlotItemInstance equipment = new DictionaryEquipmentSlotItemInstance();
	public TraitSet temporaryTraits = new TraitSet();

	protected string birthName = "";
	private string manualName = "Error";
	private uint damage = 0;

	public CharacterOrVehicleInstance()
	{
	}

	/// <summary>
	/// Also overwrites the display name, so call it before any custom rename.
	/// </summary>
	public void setBirthName(string value)
	{
		birthName = value;
		setChangedName(value);
	}

	public void setChangedName(string value)
	{
		manualName = value;
	}

	public string getBirthName()
	{
		return birthName;
	}

	public string getName()
	{
		return manualName;
	}

	/// <summary>
	/// Builds a new set each call; equipment adds on top of base and temporary traits, and empty
	/// slots are skipped.
	/// </summary>
	public TraitSet GetCombinedTraits()
	{
		TraitSet combinedTraits = characterTraits + temporaryTraits;
		foreach (EquipmentSlot slot in equipment.GetKeys())
		{
			ItemInstance equipmentItem = equipment.GetValue(slot);
			if (equipmentItem != null)
			{
				combinedTraits += equipmentItem.traits;
			}
		}
		return combinedTraits;
	}

	// attempts to guess the slot of the given item (by assuming that the itemtype=slot of the target slot will be a match) and equipes the given item at the guessed slot.
	public ItemInstance EquipItem(ItemInstance item)
	{
		if (item == null)
		{
			return null;
		}
		ItemCore itemCore = item.core;
		EquipmentSlot slot = GameDataProvider.GetDefaultEquipmentSlotForItemType(itemCore.slot);
		return EquipItem(item, slot);
	}

	// returns the item that was previously in the target slot
	public ItemInstance EquipItem(ItemInstance item, EquipmentSlot targetSlot)
	{
		ItemInstance removedItem = GetItemFromSlot(targetSlot);
		equipment.SetValue(targetSlot, item);
		return removedItem;
	}

	public ItemInstance GetItemFromSlot(EquipmentSlot slot)
	{
		return equipment.GetValue(slot);
	}

	public override string ToString()
	{
		return getName();
	}



	public uint GetDamage()
	{
		return damage;
	}

	/// <summary>
	/// The fallback of 1 applies only to types that do not override it.
	/// </summary>
	virtual public uint MaxHealth
	{
		get
		{
			return 1;
		}
	}

	/// <summary>
	/// Guards against uint underflow when damage exceeds a MaxHealth that has since shrunk.
	/// </summary>
	public uint RemainingHealth
	{
		get
		{
			uint maxHealth = MaxHealth;
			return damage >= maxHealth ? 0 : maxHealth - damage;
		}
	}

	/// <summary>
	/// Adds to the damage total, clamped to MaxHealth; the sum cannot wrap the uint.
	/// </summary>
	public void ApplyDamage(uint newDamage)
	{
		damage = (uint)Math.Min((ulong)damage + newDamage, MaxHealth);
	}

	/// <summary>
	/// Clamped at zero so healing more than the damage cannot wrap the uint.
	/// </summary>
	public void FixOrHeal(uint value = 1)
	{
		damage = value >= damage ? 0 : damage - value;
	}
}
