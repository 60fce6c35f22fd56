// Replacement for AlphaECS's ViewComponent (AlphaECS.Unity): the plain component every GameObject entity holds, naming its view.
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace AlphaECS.Unity
{
    /// <summary>The entity's view: Transforms[0] is the root transform of the entity's GameObject. Disposer is disposed when the entity goes.</summary>
    public class ViewComponent
    {
        public List<Transform> Transforms = new List<Transform>();

        public CompositeDisposable Disposer { get; protected set; } = new CompositeDisposable();
    }
}
