/*
 * Internal class carrying one int Intensity value, taken from its constructor.
 */
using UnityEngine;

class OvenButtonClickedEvent
{
    public int Intensity;

    public OvenButtonClickedEvent(int intensity)
    {
        Intensity = intensity;
    }
}
