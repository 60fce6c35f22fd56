/// <summary>
/// Published when a blender or juicer stops: carries the amount processed.
/// </summary>
public class FoodProcessingCompleted
{
    public float Amount;

    public FoodProcessingCompleted(float amount)
    {
        Amount = amount;
    }
}
