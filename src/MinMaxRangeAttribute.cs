using UnityEngine;

/// <summary>
/// Limits a RangedFloat's values to min..max in the inspector.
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
