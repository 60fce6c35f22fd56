/*
 * Clock time as reactive hour and minute, the two hand transforms and an offset per hand.
 */
using AlphaECS.Unity;
using UnityEngine;
using UniRx;

public class ClockComponent : ComponentBehaviour
{
    public IntReactiveProperty Hour;
    public IntReactiveProperty Minute;
    public Transform HourHand;
    public Transform MinuteHand;
    public float HourOffset;
    public float MinuteOffset;
}
