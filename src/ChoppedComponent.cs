using AlphaECS.Unity;
using UnityEngine.UI.ProceduralImage;

/// <summary>
/// No fields; its presence on an entity is the only data.
/// </summary>
public class ChoppedComponent : ComponentBehaviour
{
}
