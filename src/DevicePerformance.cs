/// <summary>
/// Device tiers from weakest to strongest; callers compare them by order.
/// </summary>
public enum DevicePerformance
{
    Low,
    MidLow,
    Medium,
    MidHigh,
    High,
    VeryHigh
}
