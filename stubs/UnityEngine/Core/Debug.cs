// Stand-in for Unity's Debug: log lines go to the console (standard error) when the host sets Echo, so the example's own output stays plain.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        /// <summary>Set by the host to see the game's log; off by default.</summary>
        public static bool Echo { get; set; }

        static void Write(string level, object message)
        {
            if (Echo) Console.Error.WriteLine(level + message);
        }

        public static void Log(object message) { Write("", message); }

        public static void LogWarning(object message) { Write("warning: ", message); }

        public static void LogError(object message) { Write("error: ", message); }

        public static void LogException(Exception exception) { Write("exception: ", exception); }
    }
}
