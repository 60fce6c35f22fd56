/*
 * Holds a reference to a LiquidComponent along with an observable Percent value.
 */
using AlphaECS.Unity;
using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using UniRx;

public class CreamComponent : ComponentBehaviour
{
    public LiquidComponent Liquid;
    public FloatReactiveProperty Percent;
}
