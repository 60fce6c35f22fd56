using AlphaECS.Unity;

/// <summary>
/// The oven's light.
/// </summary>
public class OvenLight : ComponentBehaviour
{
}
