/// <summary>
/// Holds animator layer names as static strings. EatingSystem passes BaseLayer and Body to
/// GetLayerIndex to read those layers' current states.
/// </summary>
public static class CharacterLayers
{
    public static string BaseLayer = "Base Layer";
    public static string Movement = "Movement";
    public static string AdditiveMovement = "Additive Movement";
    public static string Neck = "Neck";
    public static string Mouth = "Mouth";
    public static string Body = "Body";
}
