// Replacement for AlphaECS's PrefabFactory (AlphaECS.Unity): instantiates a prefab and injects the copy before it awakes.
using UnityEngine;
using Zenject;

namespace AlphaECS.Unity
{
    /// <summary>
    /// Instantiate copies the prefab under an inactive staging object, injects every MonoBehaviour of the copy,
    /// then moves it to its parent, so its Awake and OnEnable already see injected members (and its entity joins the groups).
    /// </summary>
    public class PrefabFactory
    {
        readonly DiContainer container;

        public PrefabFactory(DiContainer container)
        {
            this.container = container;
        }

        public GameObject Instantiate(GameObject prefab, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return container.InstantiatePrefab(prefab, parent, instantiateInWorldSpace);
        }
    }
}
