using System;

/// <summary>
/// An AnimatorToggleComponent option; the systems read only its presence.
/// </summary>
[Serializable]
public class AnimatorToggleOption
{
}
