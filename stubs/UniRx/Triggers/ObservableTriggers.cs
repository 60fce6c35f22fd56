// Replacement for UniRx.Triggers' trigger components (UniRx): each turns Unity messages or EventSystems pointer calls of its GameObject into streams.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        Subject<PointerEventData> onPointerClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null) onPointerClick.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerClickAsObservable()
        {
            // Once the trigger is destroyed, this stub and every other trigger in this file return
            // an empty stream that completes as soon as it is subscribed. UniRx has no such check:
            // it returns the stored subject, or creates a new one that never emits or completes if
            // none was made before the destroy.
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onPointerClick ?? (onPointerClick = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onPointerClick);
        }
    }

    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        Subject<PointerEventData> onPointerDown;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null) onPointerDown.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onPointerDown);
        }
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        Subject<PointerEventData> onPointerUp;

        public void OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null) onPointerUp.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onPointerUp);
        }
    }

    public class ObservablePointerEnterTrigger : ObservableTriggerBase, IPointerEnterHandler
    {
        Subject<PointerEventData> onPointerEnter;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointerEnter != null) onPointerEnter.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerEnterAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onPointerEnter ?? (onPointerEnter = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onPointerEnter);
        }
    }

    public class ObservablePointerExitTrigger : ObservableTriggerBase, IPointerExitHandler
    {
        Subject<PointerEventData> onPointerExit;

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null) onPointerExit.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerExitAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onPointerExit ?? (onPointerExit = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onPointerExit);
        }
    }

    public class ObservableBeginDragTrigger : ObservableTriggerBase, IBeginDragHandler
    {
        Subject<PointerEventData> onBeginDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null) onBeginDrag.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnBeginDragAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onBeginDrag ?? (onBeginDrag = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onBeginDrag);
        }
    }

    public class ObservableDragTrigger : ObservableTriggerBase, IDragHandler
    {
        Subject<PointerEventData> onDrag;

        public void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null) onDrag.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnDragAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onDrag ?? (onDrag = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onDrag);
        }
    }

    public class ObservableEndDragTrigger : ObservableTriggerBase, IEndDragHandler
    {
        Subject<PointerEventData> onEndDrag;

        public void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null) onEndDrag.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnEndDragAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<PointerEventData>();
            return onEndDrag ?? (onEndDrag = new Subject<PointerEventData>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onEndDrag);
        }
    }

    public class ObservableTriggerTrigger : ObservableTriggerBase
    {
        Subject<Collider> onTriggerEnter;
        Subject<Collider> onTriggerStay;
        Subject<Collider> onTriggerExit;

        void OnTriggerEnter(Collider other)
        {
            if (onTriggerEnter != null) onTriggerEnter.OnNext(other);
        }

        public IObservable<Collider> OnTriggerEnterAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Collider>();
            return onTriggerEnter ?? (onTriggerEnter = new Subject<Collider>());
        }

        void OnTriggerStay(Collider other)
        {
            if (onTriggerStay != null) onTriggerStay.OnNext(other);
        }

        public IObservable<Collider> OnTriggerStayAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Collider>();
            return onTriggerStay ?? (onTriggerStay = new Subject<Collider>());
        }

        void OnTriggerExit(Collider other)
        {
            if (onTriggerExit != null) onTriggerExit.OnNext(other);
        }

        public IObservable<Collider> OnTriggerExitAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Collider>();
            return onTriggerExit ?? (onTriggerExit = new Subject<Collider>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onTriggerEnter);
            Complete(onTriggerStay);
            Complete(onTriggerExit);
        }
    }

    public class ObservableCollisionTrigger : ObservableTriggerBase
    {
        Subject<Collision> onCollisionEnter;
        Subject<Collision> onCollisionStay;
        Subject<Collision> onCollisionExit;

        void OnCollisionEnter(Collision other)
        {
            if (onCollisionEnter != null) onCollisionEnter.OnNext(other);
        }

        public IObservable<Collision> OnCollisionEnterAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Collision>();
            return onCollisionEnter ?? (onCollisionEnter = new Subject<Collision>());
        }

        void OnCollisionStay(Collision other)
        {
            if (onCollisionStay != null) onCollisionStay.OnNext(other);
        }

        public IObservable<Collision> OnCollisionStayAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Collision>();
            return onCollisionStay ?? (onCollisionStay = new Subject<Collision>());
        }

        void OnCollisionExit(Collision other)
        {
            if (onCollisionExit != null) onCollisionExit.OnNext(other);
        }

        public IObservable<Collision> OnCollisionExitAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Collision>();
            return onCollisionExit ?? (onCollisionExit = new Subject<Collision>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onCollisionEnter);
            Complete(onCollisionStay);
            Complete(onCollisionExit);
        }
    }

    public class ObservableParticleTrigger : ObservableTriggerBase
    {
        Subject<GameObject> onParticleCollision;
        Subject<Unit> onParticleTrigger;

        void OnParticleCollision(GameObject other)
        {
            if (onParticleCollision != null) onParticleCollision.OnNext(other);
        }

        public IObservable<GameObject> OnParticleCollisionAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<GameObject>();
            return onParticleCollision ?? (onParticleCollision = new Subject<GameObject>());
        }

        void OnParticleTrigger()
        {
            if (onParticleTrigger != null) onParticleTrigger.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnParticleTriggerAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Unit>();
            return onParticleTrigger ?? (onParticleTrigger = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onParticleCollision);
            Complete(onParticleTrigger);
        }
    }

    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        Subject<Unit> onEnable;
        Subject<Unit> onDisable;

        void OnEnable()
        {
            if (onEnable != null) onEnable.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnEnableAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Unit>();
            return onEnable ?? (onEnable = new Subject<Unit>());
        }

        void OnDisable()
        {
            if (onDisable != null) onDisable.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnDisableAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Unit>();
            return onDisable ?? (onDisable = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onEnable);
            Complete(onDisable);
        }
    }

    public class ObservableVisibleTrigger : ObservableTriggerBase
    {
        Subject<Unit> onBecameVisible;
        Subject<Unit> onBecameInvisible;

        void OnBecameVisible()
        {
            if (onBecameVisible != null) onBecameVisible.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnBecameVisibleAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Unit>();
            return onBecameVisible ?? (onBecameVisible = new Subject<Unit>());
        }

        void OnBecameInvisible()
        {
            if (onBecameInvisible != null) onBecameInvisible.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnBecameInvisibleAsObservable()
        {
            if (IsDestroyed) return Observable.Empty<Unit>();
            return onBecameInvisible ?? (onBecameInvisible = new Subject<Unit>());
        }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(onBecameVisible);
            Complete(onBecameInvisible);
        }
    }
}
