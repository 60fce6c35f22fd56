using System;
using AlphaECS;
using UniRx;
using UnityEngine;

/// <summary>
/// Every stage toggle in the loaded scenes: the entities holding a StageToggle.
/// </summary>
public class StageToggleEntities : Group
{
    public StageToggleEntities() : base(typeof(StageToggle)) { }

    /// <summary>
    /// The first toggle whose hierarchy path ends with path ("Bowl/Container/Absorb"), now or once it
    /// joins; unless includeInactive, only a toggle active in the hierarchy is taken.
    /// </summary>
    public IObservable<StageToggle> GetStageToggleAsync(string path, bool includeInactive = false)
    {
        return OnAdd().Select(e => e.GetComponent<StageToggle>())
            .Where(t => (includeInactive || t.gameObject.activeInHierarchy) && ("/" + PathOf(t.transform)).EndsWith("/" + path))
            .First();
    }

    static string PathOf(Transform transform)
    {
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }
}
