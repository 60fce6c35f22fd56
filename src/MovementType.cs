/// <summary>
/// How an inventory layout moves; the scripts only carry it.
/// </summary>
public enum MovementType
{
}
