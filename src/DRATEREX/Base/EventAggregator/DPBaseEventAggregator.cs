using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Base.EventAggregator
{
    /// <summary>
    /// Event Aggregator
    /// Subscribe: Base and Modules should subscribe for any event that they want to listen to.
    /// Publish: Base or module		 should invoke an event, whenever it wants an explicit action to take place from one or more of the modules.
    /// </summary>
    public static class DPBaseEventAggregator
    {
        #region Declarations

        /// <summary>
        /// One shared event instance for each event type, created on first request and kept for the
        /// whole app.
        /// </summary>
        private static Dictionary<Type, object> _events = new Dictionary<Type, object>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Repeated calls for the same type return the same instance, so subscribers and publishers
        /// meet on it.
        /// </summary>
        public static TEventType GetEvent<TEventType>() where TEventType : new()
        {
            object eventValue = null;

            if (!_events.TryGetValue(typeof(TEventType), out eventValue))
            {
                var newEvent = new TEventType();
                _events[typeof(TEventType)] = newEvent;
                return newEvent;
            }

            return (TEventType)eventValue;
        }

        #endregion
    }
}
