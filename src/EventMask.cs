using System;
using UnityEngine;

/// <summary>
/// The layers the camera's raycaster may hit while the camera is at TargetName.
/// </summary>
[Serializable]
public class EventMask
{
    public CameraTargetTag TargetName;
    public LayerMask LayerMask;
}
