/*
 * Carries one OvenToolType value, assigned from the constructor argument.
 */
using UnityEngine;

public class OvenToolChangedEvent
{
    public OvenToolType Type;

    public OvenToolChangedEvent(OvenToolType type)
    {
        Type = type;
    }
}
