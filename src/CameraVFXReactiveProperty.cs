/*
 * Wraps CameraVFX in a serializable reactive property, and CameraVFXEvent carries a single
 * CameraVFX value.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraVFXReactiveProperty: UniRx.ReactiveProperty<CameraVFX>
{
    public CameraVFXReactiveProperty()
    {
    }

    public CameraVFXReactiveProperty(CameraVFX initialValue) : base(initialValue)
    {
    }
}
public class CameraVFXEvent
{
	public CameraVFX VFX;
}
