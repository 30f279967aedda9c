/*
 * Enum sets shared across the game, where most members carry a Description string that acts as
 * their text key. The shop page reads a core trait's level by passing CoreTrait.X.GetDescription()
 * into a trait set, so renaming a description string changes which stored entry is matched, while
 * renaming the member alone does not. EquipmentSlot, CoreTrait and DriverOrCar are marked
 * Serializable, BARK_TYPE and AnimationList carry no descriptions, and CoreTrait fixes every
 * member's number explicitly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// Slots are grouped as two base parts, five character wear slots, then six vehicle slots.
/// </summary>
[System.Serializable]
public enum EquipmentSlot
{
    [DescriptionAttribute("head")]
    HEAD,
    [DescriptionAttribute("body")]
    BODY,
    
    [DescriptionAttribute("hat")]
    HAT,
    [DescriptionAttribute("torso")]
    TORSO,
    [DescriptionAttribute("legs")]
    LEGS,
    [DescriptionAttribute("feet")]
    FEET,
    [DescriptionAttribute("hands")]
    HANDS,
    [DescriptionAttribute("class")]
    CLASS,
    
    [DescriptionAttribute("frame")]
    FRAME,
    [DescriptionAttribute("engine")]
    ENGINE,
    [DescriptionAttribute("ornament")]
    ORNAMENT,
    [DescriptionAttribute("flair")]
    FLAIR,
    /// <summary>
    /// TIRE_BACK and TIRE_FRONT share the description "tire", so a lookup by description string
    /// cannot tell the two tire slots apart.
    /// </summary>
    [DescriptionAttribute("tire")]
    TIRE_BACK,
    [DescriptionAttribute("tire")]
    TIRE_FRONT,
}

public enum BARK_TYPE
{
    BAD,
    BOX,
    BOX_SPECIAL,
    GOOD,
    NEUTRAL,
}

internal enum AnimationList
{
    NOTHING_TO_COVERED,
    COVERED_TO_NOTHING,
    COVERED_TO_OPENED,
    OPENED_TO_COVERED,
}

/// <summary>
/// Explicit values from 0 to 27 keep each member's stored integer fixed even if members are
/// reordered or new ones are inserted in the middle.
/// </summary>
[Serializable]
public enum CoreTrait
{
    [Description("core_health")]
    CORE_HEALTH = 0, // HP
    
    [Description("core_max_speed")]
    CORE_MAX_SPEED = 1,
    
    [Description("core_acceleration")]
    CORE_ACCELERATION = 2,
    
    [Description("core_cooldown_refresh")]
    CORE_COOLDOWN_REFRESH = 3, // the amount of seconds that will refresh cooldown from "Push Glider"
    
    [Description("core_ability_spring_jump")]
    CORE_ABILITY_SPRING_JUMP = 4,
    
    [Description("core_ability_nitro")]
    CORE_ABILITY_NITRO = 5,
    
    [Description("core_ability_wheelie")]
    CORE_ABILITY_WHEELIE = 6,
    
    [Description("core_ability_slow_mo")]
    CORE_ABILITY_SLOW_MO = 7,
    
    [Description("core_ability_drive_by")]
    CORE_ABILITY_DRIVE_BY = 8,
    
    [Description("core_ability_horn_blow")]
    CORE_ABILITY_HORN_BLOW = 9,
    
    [Description("core_ability_showtime")]
    CORE_ABILITY_SHOWTIME = 10,
    
    [Description("core_ability_bump")]
    CORE_ABILITY_BUMP = 11,
    
    [Description("core_ability_shield")]
    CORE_ABILITY_SHIELD = 12,
    
    [Description("core_ability_fix_vehicle")]
    CORE_ABILITY_FIX_VEHICLE = 13,
    
    [Description("core_ability_high_octane")]
    CORE_ABILITY_HIGH_OCTANE = 14,
    
    [Description("core_ability_bricolage")]
    CORE_ABILITY_BRICOLAGE = 15,
    
    [Description("core_ability_bulletproof")]
    CORE_ABILITY_BULLETPROOF = 16,
    
    [Description("core_ability_pedal_to_the_metal")]
    CORE_ABILITY_PEDAL_TO_THE_METAL = 17,
    
    [Description("core_ability_almost_there")]
    CORE_ABILITY_ALMOST_THERE = 18,
    
    [Description("core_ability_well_built")]
    CORE_ABILITY_WELL_BUILT = 19,
    
    [Description("core_ability_sabotage")]
    CORE_ABILITY_SABOTAGE = 20,
    
    [Description("core_ability_aerodynamic")]
    CORE_ABILITY_AERODYNAMIC = 21,
    
    /// <summary>
    /// The member says WHEELS but the description says driver, and the SUPPORT members below use
    /// operator; trait data is matched by these description strings, not by the member names.
    /// </summary>
    [Description("core_loves_being_a_driver")]
    CORE_LOVES_BEING_A_WHEELS = 22,
    
    [Description("core_loves_being_a_shotgun")]
    CORE_LOVES_BEING_A_SHOTGUN = 23,
    
    [Description("core_loves_being_a_operator")]
    CORE_LOVES_BEING_A_SUPPORT = 24,
    
    [Description("core_hates_being_a_driver")]
    CORE_HATES_BEING_A_WHEELS = 25,
    
    [Description("core_hates_being_a_shotgun")]
    CORE_HATES_BEING_A_SHOTGUN = 26,
    
    [Description("core_hates_being_a_operator")]
    CORE_HATES_BEING_A_SUPPORT = 27,   
}

/// <summary>
/// The two descriptions, character and vehicle, name the two kinds of owned item the shop lists.
/// </summary>
[Serializable]
public enum DriverOrCar
{
    [Description("character")]
    CHARACTER,
    
    [Description("vehicle")]
    VEHICLE,
}
