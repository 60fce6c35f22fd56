// Replacement for UniRx.Triggers' ObservableTriggerBase (UniRx): the base of the trigger components, which complete their streams when destroyed.
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// A component that turns Unity messages of its GameObject into streams. When it is destroyed (OnDestroy, or
    /// removed with its GameObject even if it never woke up) its streams complete.
    /// </summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        bool calledDestroy;

        static ObservableTriggerBase()
        {
            Host.ComponentRemoved += component =>
            {
                var trigger = component as ObservableTriggerBase;
                if (!ReferenceEquals(trigger, null)) trigger.HandleDestroy();
            };
        }

        /// <summary>Whether this trigger was destroyed.</summary>
        protected bool IsDestroyed { get { return calledDestroy; } }

        void OnDestroy()
        {
            HandleDestroy();
        }

        void HandleDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            RaiseOnCompletedOnDestroy();
        }

        /// <summary>Completes the trigger's own streams.</summary>
        protected abstract void RaiseOnCompletedOnDestroy();

        /// <summary>Completes a stream if it was made.</summary>
        protected static void Complete<T>(Subject<T> subject)
        {
            if (subject != null) subject.OnCompleted();
        }
    }
}
