/*
 * Empty marker component; declares no fields.
 */
using AlphaECS.Unity;

public class PandaPadComponent : ComponentBehaviour
{
}
