using AlphaECS;

/// <summary>
/// The simple dishware copies that are dirty: those whose DirtComponent.IsDirty is true.
/// </summary>
public class DirtyDishware : Group
{
    public DirtyDishware() : base(new[] { typeof(SimpleDishwareComponent), typeof(DirtComponent) }, e => e.GetComponent<DirtComponent>().IsDirty) { }
}
