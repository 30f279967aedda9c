using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class HashSetItemInstance : SerializableHashSet<ItemInstance>
{

}

// represents the core data of an item; is not meant to be serialized
// unless you serialize the driver or event models
[System.Serializable]
public class ItemCore
{
    public string uid;
    public string name;
    public string description;
    public ItemType slot;
    public UnitType unitType;
    public Gender gender;
    public string group;
    public List<string> variations;
    public TraitSet traits;
    public bool isBoss;
    
    public int minLevel = 0;
    
    public int maxLevel = 0;

    /// <summary>
    /// Uses the first variation; LINQ's First throws if the list is empty.
    /// </summary>
    public string GetKeyName()
    {
        return GetKeyName(variations.First());
    }

    /// <summary>
    /// Always builds the key for Gender.MAN.
    /// </summary>
    public string GetKeyName(string variation)
    {
        return GetKeyName(Gender.MAN, variation);
    }

    /// <summary>
    /// The key layout depends on the slot. For example, a HEAD with uid "a" and variation "v" gives
    /// "a_v". Vehicle slots put the slot description in front, and clothing slots put the unit type
    /// and slot in front. Slots not listed return null.
    /// </summary>
    public string GetKeyName(Gender gender, string variation)
    {
        switch (slot)
        {
            case ItemType.HEAD:
            case ItemType.BODY:
                return string.Format("{0}_{1}", uid, variation);
            case ItemType.HAT:
            case ItemType.TORSO:
            case ItemType.LEGS:
            case ItemType.FEET:
            case ItemType.HANDS:
            case ItemType.CLASS:
                return string.Format("{0}_{1}_{2}_{3}", unitType.GetDescription(), slot.GetDescription(), uid, variation);
            case ItemType.FRAME:
            case ItemType.ENGINE:
            case ItemType.ORNAMENT:
            case ItemType.FLAIR:
            case ItemType.TIRE:
                return string.Format("{0}_{1}_{2}", slot.GetDescription(), uid, variation);
            default:
                break;
        }
        return null;
    }

    public override string ToString()
    {
        return slot + " " + name;
    }
}

[System.Serializable]
public class DictionaryEquipmentSlotItemInstance : SerializableDictionary<EquipmentSlot, ItemInstance>
{

}

// this adds the instance aspect, e.g. variation, ...
[System.Serializable]
public class ItemInstance
{
    public ItemCore core;
    public string variation;
    // score card for this item; the sum of this trait and the driver traits
    // make up this vehicle character's traits
    public TraitSet traits = new TraitSet();

    /// <summary>
    /// Picks one variation at random when the instance is created. The core object is shared by
    /// reference, not copied.
    /// </summary>
    public ItemInstance(ItemCore core)
    {
        this.core = core;
        this.variation = core.variations.RandomItem();

    }
    public string getName()
    {
        return core.name;
    }

    public string GetDescription()
    {
        return core.description;
    }
}
