/// <summary>
/// The station a CameraTarget stands for. Values are bit positions for LightTarget's mask.
/// </summary>
public enum CameraTargetTag
{
    None,
    Overview,
    Table,
    Stove,
    Slice,
    Recipe,
    Sink,
    Oven,
    Fridge,
    Blender,
    Feeding,
    Barbecue,
    Cleaning,
    TrashBin,
    MichelinAward,
    Home,
    Agnes,
    Any
}
