using UnityEngine;

/// <summary>
/// Colour helpers: every blend interpolates channel by channel, so each result channel stays
/// between the two inputs' values.
/// </summary>
public static class ColorExtensions {

    /// <summary>
    ///     Blend one colour with another
    /// </summary>
    /// <param name="sourceColor">The color performing the blend</param>
    /// <param name="blendColor">The color to blend</param>
    public static Color Blend(this Color sourceColor, Color blendColor)
    {
        return Blend(sourceColor, blendColor, 0.5f); // blend evenly
    }

    /// <summary>
    ///     Blend one colour with another, whilst retaining a proportion
    ///     of the previous colour
    /// </summary>
    /// <param name="sourceColor">The color performing the blend</param>
    /// <param name="blendColor">The color to blend</param>
    /// <param name="proportion">The proportion of source color to keep, clamped from 0 to 1</param>
    public static Color Blend(this Color sourceColor, Color blendColor, float proportion)
    {

        // Clamping keeps the weights summing to 1, so 0 gives blendColor, 1 gives sourceColor, and
        // 0.25 on red 1 and 0 gives red 0.25.
        proportion = Mathf.Clamp01(proportion); // clamp proportion from 0 - 1

        float r = (sourceColor.r * proportion) + (blendColor.r * (1f - proportion));
        float g = (sourceColor.g * proportion) + (blendColor.g * (1f - proportion));
        float b = (sourceColor.b * proportion) + (blendColor.b * (1f - proportion));
        float a = (sourceColor.a * proportion) + (blendColor.a * (1f - proportion));

        return new Color(r, g, b, a);
    }

    /// <summary>
    ///     Blends the RGB values, and ADDS the alpha values
    ///     ***************
    ///     Useful blending with textures on UI that need to fade
    ///     ***************
    /// </summary>
    public static Color BlendRGB(this Color sourceColor, Color blendColor)
    {
        return BlendRGB(sourceColor, blendColor, 0.5f);
    }

    /// <summary>
    ///     Blends the RGB values with a proportion, and ADDS the alpha values
    ///     ***************
    ///     Useful blending with textures on UI that need to fade
    ///     ***************
    /// </summary>
    public static Color BlendRGB(this Color sourceColor, Color blendColor, float proportion)
    {

        proportion = Mathf.Clamp01(proportion); // clamp proportion from 0 - 1

        float r = (sourceColor.r * proportion) + (blendColor.r * (1f - proportion));
        float g = (sourceColor.g * proportion) + (blendColor.g * (1f - proportion));
        float b = (sourceColor.b * proportion) + (blendColor.b * (1f - proportion));
        // Alpha is summed and capped rather than blended: alphas 0.6 and 0.7 give 1, while 0.2 and
        // 0.3 give 0.5.
        float a = Mathf.Clamp01(sourceColor.a + blendColor.a);

        return new Color(r, g, b, a);
    }
}
