/*
 * Gives an entity touch-area transforms plus observable flags: unselected by default, interactable
 * by default.
 */
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

public class InteractableComponent : ComponentBehaviour
{
    public Transform[] TouchAreas;
    public BoolReactiveProperty IsSelected = new BoolReactiveProperty(false);
    public BoolReactiveProperty IsInteractable = new BoolReactiveProperty(true);
}
