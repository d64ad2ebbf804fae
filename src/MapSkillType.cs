/// <summary>
/// Stored as int in replay headers, so the order must not change.
/// </summary>
public enum MapSkillType
{
    CONC,
    ROCKET,
    BHOP,
    CLIMB
}
