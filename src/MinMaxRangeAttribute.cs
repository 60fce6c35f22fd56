using UnityEngine;

/// <summary>
/// The limits of a RangedFloat field, as its inspector slider shows them.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
    public float Min;
    public float Max;

    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}
