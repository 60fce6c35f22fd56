// Replacement for UniRx.Triggers' ObservableTriggerExtensions (UniRx): OnXxxAsObservable on a Component or GameObject, adding the trigger component on demand.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public static partial class ObservableTriggerExtensions
    {
        static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerDownTrigger>(gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerUpTrigger>(gameObject).OnPointerUpAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerEnterAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerEnterTrigger>(component.gameObject).OnPointerEnterAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerExitAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerExitTrigger>(component.gameObject).OnPointerExitAsObservable();
        }

        public static IObservable<PointerEventData> OnBeginDragAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableBeginDragTrigger>(component.gameObject).OnBeginDragAsObservable();
        }

        public static IObservable<PointerEventData> OnBeginDragAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableBeginDragTrigger>(gameObject).OnBeginDragAsObservable();
        }

        public static IObservable<PointerEventData> OnDragAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableDragTrigger>(component.gameObject).OnDragAsObservable();
        }

        public static IObservable<PointerEventData> OnDragAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableDragTrigger>(gameObject).OnDragAsObservable();
        }

        public static IObservable<PointerEventData> OnEndDragAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableEndDragTrigger>(component.gameObject).OnEndDragAsObservable();
        }

        public static IObservable<PointerEventData> OnEndDragAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableEndDragTrigger>(gameObject).OnEndDragAsObservable();
        }

        public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Collider>();
            return GetOrAddComponent<ObservableTriggerTrigger>(component.gameObject).OnTriggerEnterAsObservable();
        }

        public static IObservable<Collider> OnTriggerExitAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Collider>();
            return GetOrAddComponent<ObservableTriggerTrigger>(component.gameObject).OnTriggerExitAsObservable();
        }

        public static IObservable<Collision> OnCollisionEnterAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Collision>();
            return GetOrAddComponent<ObservableCollisionTrigger>(component.gameObject).OnCollisionEnterAsObservable();
        }

        public static IObservable<GameObject> OnParticleCollisionAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<GameObject>();
            return GetOrAddComponent<ObservableParticleTrigger>(component.gameObject).OnParticleCollisionAsObservable();
        }

        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
        }

        public static IObservable<Unit> OnBecameVisibleAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableVisibleTrigger>(component.gameObject).OnBecameVisibleAsObservable();
        }

        public static IObservable<Unit> OnBecameInvisibleAsObservable(this Component component)
        {
            if (component == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableVisibleTrigger>(component.gameObject).OnBecameInvisibleAsObservable();
        }
    }
}
