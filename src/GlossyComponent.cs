/*
 * Stores glossiness as a reactive value from 0 to 1. The Glossy property reads and writes that
 * value directly.
 */
using AlphaECS.Unity;
using UniRx;

public class GlossyComponent : ComponentBehaviour
{
    [RangeReactiveProperty(0,1)]
    public FloatReactiveProperty glossy = new FloatReactiveProperty();

    public float Glossy
    {
        get { return glossy.Value; }
        set { glossy.Value = value; }
    }
}
