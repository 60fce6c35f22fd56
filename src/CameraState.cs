/*
 * Defines the camera's states, a serializable reactive wrapper so a state can be stored on a
 * component and observed, and a lookup that returns a state's name.
 */
using System;
using System.Collections.Generic;
public enum CameraState
{
    None,
    Idle,
    Transitioning
}
[Serializable]
public class CameraStateReactiveProperty : UniRx.ReactiveProperty<CameraState>
{
    public CameraStateReactiveProperty()
    {
    }
    public CameraStateReactiveProperty(CameraState initialValue) : base(initialValue)
    {
    }
}
public static class CameraStateUtilities
{
    static Dictionary<CameraState, string> IDStringTable = new Dictionary<CameraState, string>()
    {
        {CameraState.None, "None"},
        {CameraState.Idle, "Idle"},
        {CameraState.Transitioning, "Transitioning"},
    };
    public static string AsString(this CameraState value)
    {
        // The lookup uses the indexer, so a value with no entry, such as a cast integer like
        // (CameraState)5, throws KeyNotFoundException.
        return IDStringTable[value];
    }
}
