// Stand-in for the publisher SDK's analytics (DRATEREX.Base.DPAnalytics, which sends to Flurry): records every event logged, in order. Nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Base
{
    public static class DPAnalytics
    {
        static DPAnalytics() { Host.Resetting += () => Logged.Clear(); }

        /// <summary>Stand-in only: the events logged, each with its parameters.</summary>
        public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Logged = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public static void LogEventFlurry(string eventName, Dictionary<string, string> parameters)
        {
            Logged.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
        }
    }
}
