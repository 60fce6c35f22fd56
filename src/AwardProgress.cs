/// <summary>
/// Two award progress stages; UpgradingPanda is zero, the default value.
/// </summary>
public enum AwardProgress
{
    UpgradingPanda,
    UIExplosion
}
