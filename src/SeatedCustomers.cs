using AlphaECS;
using UniRx;

/// <summary>
/// The customers at the table: those whose state is Sitting through Feeding.
/// </summary>
public class SeatedCustomers : Group
{
    public SeatedCustomers() : base(new[] { typeof(CustomerComponent), typeof(CharacterComponent) },
        e => e.GetComponent<CharacterComponent>().State.Select(s => s >= CharacterState.Sitting && s <= CharacterState.Feeding).ToReactiveProperty()) { }
}
