using UnityEngine;

/// <summary>
/// What the game reads about the device's screen.
/// </summary>
public static class Devices
{
    /// <summary>
    /// Tablet when the long side is under 1.7 times the short one (4:3, 16:10), else Phone (16:9 and longer).
    /// </summary>
    public static AspectRatio AspectRatio
    {
        get { return Mathf.Max(Screen.width, Screen.height) < 1.7f * Mathf.Min(Screen.width, Screen.height) ? AspectRatio.Tablet : AspectRatio.Phone; }
    }
}
