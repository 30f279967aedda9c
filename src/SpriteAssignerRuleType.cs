/// <summary>
/// Lists sprite assigner rule kinds; NULL has value 0 and is the default.
/// </summary>
[System.Serializable]
public enum SpriteAssignerRuleType
{
    NULL,
    MANUAL,
    FIBONACCI
}
