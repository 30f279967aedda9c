/*
 * Lists two genders, each tagged with a lowercase Description string.
 */
using System.ComponentModel;

public enum Gender
{
    [Description("man")] MAN,
    [Description("woman")] WOMAN
}
