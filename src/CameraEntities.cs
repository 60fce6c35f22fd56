using AlphaECS;
using UnityEngine;

/// <summary>
/// The cameras in the loaded scenes: the entities holding a CameraComponent and a Camera.
/// </summary>
public class CameraEntities : Group
{
    public CameraEntities() : base(typeof(CameraComponent), typeof(Camera)) { }
}
