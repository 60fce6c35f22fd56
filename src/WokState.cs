/// <summary>
/// Stages of cooking a wok dish, declared from Raw to AddedCondiments.
/// </summary>
public enum WokState
{
    Raw,
    AddedIngredients,
    AddedCurry,
    MoveToPlate,
    AddedRice,
    AddedCondiments
}
