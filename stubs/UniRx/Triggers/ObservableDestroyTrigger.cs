// Replacement for UniRx.Triggers' ObservableDestroyTrigger (UniRx): a stream that fires when the GameObject is destroyed, and the holder of what AddTo(gameObject) disposes then.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : ObservableTriggerBase
    {
        Subject<Unit> onDestroy;
        CompositeDisposable disposablesOnDestroy;

        /// <summary>One Unit when the GameObject is destroyed (at once if it already was), then completes.</summary>
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (IsDestroyed || this == null) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        /// <summary>Disposes the disposable when the GameObject is destroyed (at once if it already was).</summary>
        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (IsDestroyed || this == null)
            {
                disposable.Dispose();
                return;
            }
            if (disposablesOnDestroy == null) disposablesOnDestroy = new CompositeDisposable();
            disposablesOnDestroy.Add(disposable);
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onDestroy != null)
            {
                onDestroy.OnNext(Unit.Default);
                onDestroy.OnCompleted();
            }
            if (disposablesOnDestroy != null) disposablesOnDestroy.Dispose();
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        /// <summary>One Unit when the component's GameObject is destroyed (at once if it already was).</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null) return Observable.Return(Unit.Default);
            return OnDestroyAsObservable(component.gameObject);
        }

        /// <summary>One Unit when the GameObject is destroyed (at once if it already was).</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }
    }
}
