// Stand-in for Fabric (Tazman Audio)'s EventManager: the event names the host lists (index 0 is no event) and every event posted, recorded in order. Nothing is played.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlaySound, StopSound, SetVolume }

    public class EventManager
    {
        static EventManager instance;

        static EventManager() { Host.Resetting += () => instance = null; }

        public static EventManager Instance { get { return instance ?? (instance = new EventManager()); } }

        /// <summary>Stand-in only: the events the audio project defines, by index; the host adds them.</summary>
        public readonly List<string> EventNames = new List<string> { "" };

        /// <summary>Stand-in only: every event posted, in order.</summary>
        public readonly List<KeyValuePair<string, EventAction>> Posted = new List<KeyValuePair<string, EventAction>>();

        /// <summary>The event's index, 0 when the audio project has no such event.</summary>
        public int FindEventNameIndexByName(string eventName)
        {
            return System.Math.Max(0, EventNames.IndexOf(eventName));
        }

        public bool PostEvent(string eventName, EventAction eventAction) { return PostEvent(eventName, eventAction, null); }

        public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject)
        {
            if (FindEventNameIndexByName(eventName) == 0) return false;
            Posted.Add(new KeyValuePair<string, EventAction>(eventName, eventAction));
            return true;
        }
    }
}
