/*
 * Gives a trash can object a reference to an AbsorberComponent.
 */
using AlphaECS.Unity;

public class TrashCanComponent : ComponentBehaviour
{
    public AbsorberComponent Absorber;
}
