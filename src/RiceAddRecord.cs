/*
 * Holds one target GameObject passed to the constructor.
 */
using UnityEngine;

public class RiceAddRecord
{
    public GameObject Target;

    public RiceAddRecord(GameObject target)
    {
        Target = target;
    }
}
