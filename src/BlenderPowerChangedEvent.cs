/*
 * Internal class carrying one float Speed value, taken from its constructor.
 */
using UnityEngine;

class BlenderPowerChangedEvent
{
    public float Speed;
    public BlenderPowerChangedEvent(float speed)
    {
        Speed = speed;
    }
}
