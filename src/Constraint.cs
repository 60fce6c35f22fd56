/// <summary>
/// How an inventory layout is constrained; the scripts only carry it.
/// </summary>
public enum Constraint
{
}
