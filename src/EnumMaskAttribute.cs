using UnityEngine;

/// <summary>
/// Shows an enum field in the inspector as a mask, so several values can be chosen at once.
/// </summary>
public class EnumMaskAttribute : PropertyAttribute
{
}
