/*
 * Describes a dish: its recipe, the customer entity, an observable ready flag, its observable
 * collection of parts, its ingredient transforms and four observable seasoning levels.
 */
using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using SubjectNerd.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UniRx;

public class DishComponent : ComponentBehaviour
{
    public RecipeType Recipe;
    public IEntity Customer;
    /// <summary>
    /// IsReady starts false, and the four seasoning levels below start at zero.
    /// </summary>
    public BoolReactiveProperty IsReady = new BoolReactiveProperty(false);
    
    /// <summary>
    /// A ReactiveCollection, so parts being added or removed can be observed; it starts empty.
    /// </summary>
    public ReactiveCollection<DishPartComponent> DishParts = new ReactiveCollection<DishPartComponent>();
	public List<Transform> Ingredients;

    public IntReactiveProperty SpicyLevel = new IntReactiveProperty();
    public IntReactiveProperty PepperLevel = new IntReactiveProperty();
    public IntReactiveProperty SourLevel = new IntReactiveProperty();
    public IntReactiveProperty SaltyLevel = new IntReactiveProperty();
}
