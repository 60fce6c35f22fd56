using System.Collections.Generic;

namespace DRATEREX.Base.EventAggregator
{
    #region DPBaseEventBase

    public abstract class DPBaseEventBase<T>
    {
        /// <summary>
        /// Handlers take one argument of the event's type parameter.
        /// </summary>
        public delegate void EventAction(T arg);

        private List<EventAction> _subscriptions = new List<EventAction>();

        protected DPBaseEventBase()
        {

        }

        // Add new subscriber to event
        public void Subscribe(EventAction action)
        {
            // Removing first keeps each delegate in the list once; a repeat Subscribe moves it to
            // the end of the call order.
            _subscriptions.Remove(action);
            _subscriptions.Add(action);
        }

        // Remove subscriber from event
        public void Unsubscribe(EventAction action)
        {
            _subscriptions.Remove(action);
        }

        // Notify subscribers
        public void Publish(T arg)
        {
            // A copy is walked, so a handler that subscribes or unsubscribes while Publish runs
            // changes only later publications and no handler is skipped.
            var subscriptions = _subscriptions.ToArray();
            for (var index = 0; index < subscriptions.Length; index++)
            {
                subscriptions[index].Invoke(arg);
            }
        }
    }

    /// <summary>
    /// Version with two arguments; it behaves like the one-argument one.
    /// </summary>
    public abstract class DPBaseEventBase<T1, T2>
    {
        public delegate void EventAction(T1 arg1, T2 arg2);

        private List<EventAction> _subscriptions = new List<EventAction>();

        public void Subscribe(EventAction action)
        {
            _subscriptions.Remove(action);
            _subscriptions.Add(action);
        }

        public void Unsubscribe(EventAction action)
        {
            _subscriptions.Remove(action);
        }

        public void Publish(T1 arg1, T2 arg2)
        {
            var subscriptions = _subscriptions.ToArray();
            for (var index = 0; index < subscriptions.Length; index++)
            {
                subscriptions[index].Invoke(arg1, arg2);
            }
        }
    }

    /// <summary>
    /// Version without an argument; it behaves like the generic one.
    /// </summary>
    public abstract class DPBaseEventBase
    {
        public delegate void EventAction();

        private List<EventAction> _subscriptions = new List<EventAction>();

        protected DPBaseEventBase()
        {

        }

        // Add new subscriber to event
        public void Subscribe(EventAction action)
        {
            // Removing first keeps each delegate once and moves a repeat to the end of the order.
            _subscriptions.Remove(action);
            _subscriptions.Add(action);
        }

        // Remove subscriber from event
        public void Unsubscribe(EventAction action)
        {
            _subscriptions.Remove(action);
        }

        // Notify subscribers
        public void Publish()
        {
            // A copy is walked, so a list changed by a handler affects only later passes.
            var subscriptions = _subscriptions.ToArray();
            for (var i = 0; i < subscriptions.Length; i++)
            {
                subscriptions[i]();
            }
        }
    }
    #endregion

    #region DPBase Activity Event Args
    public class OnModuleInitializedEvent : DPBaseEventBase<string>
    {
    }

    /// <summary>
    /// Derives from a two-argument DPBaseEventBase&lt;string, bool&gt;.
    /// </summary>
    public class OnModuleOnScreenEvent : DPBaseEventBase<string, bool>
    {
    }

    public class OnUtilitiesAndModulesLaunchedEvent : DPBaseEventBase
    {
    }

    public class OnTestModeToggledEvent : DPBaseEventBase<bool>
    {
    }

    public class OnCPReceiveDataEvent : DPBaseEventBase<string>
    {
    }

    public class OnIAPReceiveDataEvent : DPBaseEventBase<string>
    {
    }

    public class OnDataFetchStartedEvent : DPBaseEventBase
    {
    }

    public class OnDataFetchFailureEvent : DPBaseEventBase
    {
    }
    #endregion

    #region DPSpeak2 Event Args
    public class OnDataFetchNotAllowedEvent : DPBaseEventBase
    {
    }
    #endregion

    #region DPCrosspromotion Event Args
    public class OnDataReFetchRequestedEvent : DPBaseEventBase
    {
    }
    #endregion
}
