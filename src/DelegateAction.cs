using UnityEngine;

/// <summary>
/// An action kept as an asset, run with whatever data its caller hands it.
/// </summary>
public abstract class DelegateAction : ScriptableObject
{
    public abstract void Execute(object data);
}
