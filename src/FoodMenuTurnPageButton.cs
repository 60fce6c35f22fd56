/*
 * Holds how many pages this menu button turns.
 */
using AlphaECS.Unity;

public class FoodMenuTurnPageButton : ComponentBehaviour
{
    public int PagesToTurn;
}
