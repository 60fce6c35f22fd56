/*
 * Carries one HeatType value, stored by the constructor in a public field.
 */
using UnityEngine;

public class HeaterEnabledEvent
{
    public HeatType HeatType;

    public HeaterEnabledEvent(HeatType heatType)
    {
        this.HeatType = heatType;
    }
}
