using UnityEngine;

/// <summary>
/// Carries the condiment object that was added to a dish.
/// </summary>
public class CondimentAddedRecord
{
    public GameObject Target;

    public CondimentAddedRecord(GameObject target)
    {
        Target = target;
    }
}
