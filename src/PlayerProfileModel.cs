using System.Collections.Generic;
using UnityEngine;

// stores the traits a driver has when they are selected as a driver/pilot
[System.Serializable]
public class TraitSet : DictionaryStringInt
{
    /// <summary>
    /// Clone this TraitSet
    /// </summary>
    /// <returns></returns>
    public TraitSet Clone() {
        // The copy is a separate TraitSet, so adding or removing keys on it leaves this set
        // unchanged.
        TraitSet clone = new TraitSet();
        clone.CloneFrom(this);
        return clone;
    }

    /// <summary>
    /// Maps an ability trait name to the vehicle slot whose icon background it uses. Names that
    /// match no CoreTrait, and traits not listed, give NONE.
    /// </summary>
    public static VehicleSlot GetCategory(string abilityTraitName) {
        CoreTrait abilityTrait;
        if (!abilityTraitName.MatchDescription<CoreTrait>(out abilityTrait)) {
            return VehicleSlot.NONE;
        }
        switch (abilityTrait) {
            case CoreTrait.CORE_ABILITY_WHEELIE:
            case CoreTrait.CORE_ABILITY_SLOW_MO:
            case CoreTrait.CORE_ABILITY_HORN_BLOW:
            case CoreTrait.CORE_ABILITY_BUMP:
            case CoreTrait.CORE_ABILITY_HIGH_OCTANE:
            case CoreTrait.CORE_ABILITY_PEDAL_TO_THE_METAL:
                return VehicleSlot.WHEELS;
            case CoreTrait.CORE_ABILITY_SPRING_JUMP:
            case CoreTrait.CORE_ABILITY_NITRO:
            case CoreTrait.CORE_ABILITY_DRIVE_BY:
            case CoreTrait.CORE_ABILITY_SHIELD:
            case CoreTrait.CORE_ABILITY_ALMOST_THERE:
            case CoreTrait.CORE_ABILITY_SABOTAGE:
                return VehicleSlot.SHOTGUN;
            case CoreTrait.CORE_ABILITY_SHOWTIME:
            case CoreTrait.CORE_ABILITY_FIX_VEHICLE:
            case CoreTrait.CORE_ABILITY_BRICOLAGE:
            case CoreTrait.CORE_ABILITY_BULLETPROOF:
            case CoreTrait.CORE_ABILITY_WELL_BUILT:
            case CoreTrait.CORE_ABILITY_AERODYNAMIC:
                return VehicleSlot.SUPPORT;
        }
        return VehicleSlot.NONE;
    }

    /// <summary>
    /// Create a new set with the maximum value of every trait of both sets.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public TraitSet Max(TraitSet other) {
        TraitSet traits = new TraitSet();
        // Keys from both sets are visited, so a trait in only one set is still compared against
        // whatever GetValue returns for the other.
        HashSet<string> keys = new HashSet<string>();
        keys.UnionWith(GetKeys());
        keys.UnionWith(other.GetKeys());

        foreach (string key in keys) {
            traits.SetValue(key, GetValue(key).Max(other.GetValue(key)));
        }
        return traits;
    }

    /// <summary>
    /// Create a new set with the minimum of each trait of both sets.
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public TraitSet Min(TraitSet other) {
        TraitSet traits = new TraitSet();
        HashSet<string> keys = new HashSet<string>();
        keys.UnionWith(GetKeys());
        keys.UnionWith(other.GetKeys());

        foreach (string key in keys) {
            traits.SetValue(key, GetValue(key).Min(other.GetValue(key)));
        }
        return traits;
    }

    /// <summary>
    /// Add another TraitSet to this trait set. Result is a new Set
    /// </summary>
    /// <returns></returns>
    public static TraitSet operator +(TraitSet left, TraitSet right)
    {
        // With a null operand, the other operand itself is returned, not a copy, so changes to the
        // result reach that set.
        if (right == null)
        {
            return left;
        }

        if (left == null)
        {
            return right;
        }

        TraitSet sum = new TraitSet();
        sum.CloneFrom(left);

        // Keys only in left come through the clone, and right's keys are added on top. For
        // example, {A:1, B:1} + {A:2} gives A:3, B:1.
        foreach (string key in right.GetKeys())
        {
            sum.SetValue(key, sum.GetValue(key) + right.GetValue(key));
        }
        return sum;
    }

    /// <summary>
    /// Increase every single trait in the set!
    /// </summary>
    /// <param name="value"></param>
    /// <param name="extra"></param>
    /// <returns></returns>
    public static TraitSet operator +(TraitSet value, int extra)
    {
        TraitSet sum = new TraitSet();
        sum.CloneFrom(value);
        
        // Only keys already present are raised. For example, {A:2, B:5} + 1 gives {A:3, B:6}.
        foreach (string key in sum.GetKeys())
        {
            sum.SetValue(key, sum.GetValue(key) + extra);
        }
        return sum;
    }

    public override string ToString()
    {
        return base.ToString() + " - " + this.Count;
    }
}


[System.Serializable]
public class PlayerProfileModel : ISerializableData
{
#pragma warning disable 0414
    // keep these assignments because they tell readers the default value set
    public int saveSlot = -1;
    public uint cash = 12;
    public uint infamy = 23;
    public CalendarModel calendarModel = new CalendarModel(10, 3, null);
    public HashSetDriverModel characters = new HashSetDriverModel();
    public HashSetVehicleInstance vehicles = new HashSetVehicleInstance();
    public HashSetItemInstance items = new HashSetItemInstance();
    public HashSetRace races = new HashSetRace();
    public HashSetEvent events = new HashSetEvent();
#pragma warning restore 0414

    public List<CharacterInstance> shopCharacters = new List<CharacterInstance>();
    
    public List<VehicleInstance> shopVehicles = new List<VehicleInstance>();
    /// <summary>
    /// Fixed at five entries, each null until assigned.
    /// </summary>
    public CharacterInstance[] eliteCharacters = new CharacterInstance[5];

    public uint ownedMedkits = 10;
    public uint storageMedkits = 10;
    public uint ownedRepairKits = 15;
    public uint storageRepairKits = 15;

    public RaceInstance selectedRaceModel = null;
    // this is the character selection mechanism for the race event
    public CharacterAndVehicleInstance characterAndVehicleInstance = null;

    /// <summary>
    /// Only the save slot is set; all other fields keep the defaults above.
    /// </summary>
    public PlayerProfileModel(int saveSlot) => this.saveSlot = saveSlot;

    public void AddCurrency(int newCash, int newInfamy = 0)
    {
        // Sums in signed int and clamps at zero so a negative amount can't wrap the unsigned
        // total. For example, cash 12 with newCash -20 gives 0, not a huge value.
        infamy = (uint) Mathf.Max((int) infamy + newInfamy, 0);
        cash = (uint) Mathf.Max((int) cash + newCash, 0);
    }

    public void AddCurrency(CurrencyPackage reward)
    {
        AddCurrency(reward.cash, reward.infamy);
        // Reward items join the profile's item set after cash and infamy are applied.
        items.AddRange(reward.items);
    }
}
