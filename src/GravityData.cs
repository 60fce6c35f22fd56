/*
 * Pairs a gravity scale component with its original scale and a subscription handle; the
 * constructor sets only the component.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using AlphaECS;
using AlphaECS.Unity;

public class GravityData
{
    public GravityScaleComponent GravityScale;
    public float OriginGravityScale;
    public IDisposable Disposer;

    public GravityData(GravityScaleComponent gravityScale)
    {
        GravityScale = gravityScale;
    }
}
