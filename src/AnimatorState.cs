/// <summary>
/// What an AnimatorStateEvent reports: the state was entered, played through once more, or left.
/// </summary>
public enum AnimatorState
{
    State,
    NormalizedTime,
    Exit,
}
