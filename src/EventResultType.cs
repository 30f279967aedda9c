/*
 * Lists the kinds of event result. Each member except NONE is tagged by a Description attribute
 * with a lowercase string key, and the members are grouped by subject such as car, driver, kits
 * and shop.
 */
using System.ComponentModel;

[System.Serializable]
public enum EventResultType
{
    /// <summary>
    /// NONE has no Description and, being first, has value 0, the default of an unset field.
    /// </summary>
    NONE,
    [Description("time")] TIME,
    [Description("cash")] CASH,
    [Description("infamy")] INFAMY,
    [Description("loyalty")] LOYALTY,

    [Description("car")] CAR,
    [Description("car_hp")] CAR_HP,
    [Description("car_owned")] CAR_OWNED,
    [Description("car_complaint")] CAR_COMPLAINT,

    [Description("driver_hp")] DRIVER_HP,
    [Description("driver_xp")] DRIVER_XP,
    [Description("driver_complaint")] DRIVER_COMPLAINT,
    [Description("driver_remark")] DRIVER_REMARK,

    [Description("item")] ITEM,
    
    [Description("medkit")] MEDKIT,
    [Description("repairkit")] REPAIRKIT,

    [Description("race")] RACE,

    [Description("event")] EVENT,
    [Description("achievement")] ACHIEVEMENT,

    [Description("shop_car")] SHOP_CAR,
    [Description("shop_driver")] SHOP_DRIVER,
}
