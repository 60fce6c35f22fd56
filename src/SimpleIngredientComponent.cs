/*
 * ECS component with no members; attaching it is all it expresses.
 */
using AlphaECS.Unity;

public class SimpleIngredientComponent : ComponentBehaviour
{

}
