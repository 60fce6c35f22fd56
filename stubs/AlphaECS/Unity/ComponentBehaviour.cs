// Replacement for AlphaECS's ComponentBehaviour (AlphaECS.Unity): the base of the game's components; its GameObject becomes an entity.
using UniRx;
using UnityEngine;

namespace AlphaECS.Unity
{
    /// <summary>A MonoBehaviour holding data. Adding one adds an EntityBehaviour too; Disposer is disposed when it is destroyed.</summary>
    [RequireComponent(typeof(EntityBehaviour))]
    public class ComponentBehaviour : MonoBehaviour
    {
        CompositeDisposable disposer = new CompositeDisposable();

        public CompositeDisposable Disposer
        {
            get { return disposer; }
            protected set { disposer = value; }
        }

        protected virtual void OnDestroy()
        {
            disposer.Dispose();
        }
    }
}
