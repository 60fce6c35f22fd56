/*
 * Field-less marker component, so its presence is the only information it carries.
 */
using AlphaECS.Unity;

public class PieceComponent : ComponentBehaviour
{
}
