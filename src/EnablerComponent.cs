/*
 * Holds the enabler preference inside a reactive property.
 */
using AlphaECS.Unity;
using UniRx;
using SubjectNerd.Utilities;

public class EnablerComponent : ComponentBehaviour
{
    [EditScriptable]
    public EnablerPreferenceReactiveProperty Preference;
}
