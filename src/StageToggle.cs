using AlphaECS.Unity;
using UniRx;

/// <summary>
/// A stage-driven on/off switch: isOn is the reactive value, IsOn reads and writes it.
/// </summary>
public class StageToggle : ComponentBehaviour
{
    public BoolReactiveProperty isOn = new BoolReactiveProperty();

    public bool IsOn
    {
        get { return isOn.Value; }
        set { isOn.Value = value; }
    }
}
