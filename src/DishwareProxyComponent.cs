/*
 * Lists the dishware portion types and holds a dishware proxy's type, mesh renderer and filter,
 * observable selection flag and a simple dishware prefab.
 */
using AlphaECS.Unity;

using UnityEngine;
using UnityEngine.Events;
using UniRx;
using SubjectNerd.Utilities;
using UnityEngine.Serialization;

# region IDs
public enum DishwareType
{
    None,
    TinyGlassPortion,
    GlassPortion,
    TinyPlasticPortion,
    PlasticPortion,
    OrganicPortion,
}
#endregion

public class DishwareProxyComponent : ComponentBehaviour
{
    public DishwareType DishwareType;
    public MeshRenderer MeshRenderer;
    public MeshFilter MeshFilter;
    public BoolReactiveProperty IsSelected;
    public GameObject SimpleDishwarePrefab;
}
