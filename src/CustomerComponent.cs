/*
 * Holds a customer's ordered recipe, whether it has paid, a portrait camera anchor, and a coin
 * prefab with the anchor for its coins.
 */
using AlphaECS;
using SubjectNerd.Utilities;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using AlphaECS.Unity;

public class CustomerComponent : ComponentBehaviour
{
    public RecipeType OrderedRecipe;
    public bool HasPaid;
    public Transform PortraitCameraAnchor;
    public GameObject CoinPrefab;
    public Transform CoinAnchor;
    
}
