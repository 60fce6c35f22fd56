/*
 * Carries one HeatType value, given to the constructor and stored in a public field.
 */
using UnityEngine;

public class CookerUnitChangedEvent
{
    public HeatType HeatType;
    public CookerUnitChangedEvent(HeatType heatType)
    {
        this.HeatType = heatType;
    }
}
