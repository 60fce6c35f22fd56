/*
 * Stores an entity's gravity scale as an observable float, initially zero.
 */
using AlphaECS.Unity;
using UniRx;

public class GravityScaleComponent : ComponentBehaviour
{
    public FloatReactiveProperty Scale = new FloatReactiveProperty();
}
