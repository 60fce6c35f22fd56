/// <summary>
/// Where a decoration is: Idle, hidden waiting for a drag (NormalHint), or placed at its group (Released).
/// </summary>
public enum DecorationState
{
    Idle,
    NormalHint,
    Released
}
