/// <summary>
/// A character's visit. The order matters: CustomerSystem treats Sitting through Waiting as seated
/// and waiting for food.
/// </summary>
public enum CharacterState
{
    Patrolling,
    Entering,
    Sitting,
    Ordering,
    Waiting,
    Feeding,
    Leaving
}
