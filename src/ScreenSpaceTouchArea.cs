/*
 * Declares no members, adding nothing beyond its ComponentBehaviour base.
 */
using AlphaECS.Unity;

public class ScreenSpaceTouchArea : ComponentBehaviour
{
}
