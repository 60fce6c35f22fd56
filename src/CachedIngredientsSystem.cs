using System.Collections.Generic;
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;

/// <summary>
/// Holds ready-made inactive copies of ingredients, so a new piece can be taken from them instead of being
/// instantiated in the middle of a cut; destroys the ingredients sent to be destroyed.
/// </summary>
public class CachedIngredientsSystem : SystemBehaviour
{
    public List<GameObject> CachedIngredients = new List<GameObject>();

    public override void OnEnable()
    {
        base.OnEnable();

        EventSystem.OnEvent<DestroyIngredientEvent>().Subscribe(e => Destroy(e.Ingredient)).AddTo(Disposer);
    }

    /// <summary>
    /// Takes the first cached copy named like the original, puts it under parent and wakes it; null when none is left.
    /// </summary>
    public GameObject Instantiate(GameObject original, Transform parent)
    {
        var cached = CachedIngredients.Find(go => go != null && go.name == original.name);
        if (cached == null)
        {
            return null;
        }

        CachedIngredients.Remove(cached);
        cached.transform.SetParent(parent, true);
        cached.SetActive(true);
        EventSystem.Publish(new CachedIngredientInstantiateEvent(cached.GetComponent<EntityBehaviour>().Entity));
        return cached;
    }
}
