/*
 * Data-only ECS component for a menu page: a followed transform, a left or right direction, and a
 * flip button.
 */
using UnityEngine;
using UnityEngine.UI;
using AlphaECS;
using AlphaECS.Unity;

public class FoodMenuPageComponent : ComponentBehaviour
{
    /// <summary>
    /// Two values only; a page faces Left or Right.
    /// </summary>
    public enum FoodMenuPageDirection
    {
        Left,
        Right
    }

    public Transform follow;

    public FoodMenuPageDirection direction;

    public Button flipButton;
}
