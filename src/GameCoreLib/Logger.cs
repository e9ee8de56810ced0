/*
 * Sends log text to a settable callback and drops it when none is set; the local copy guards
 * against a concurrent unset.
 */
using System;

namespace GalsaNia.GameCoreLib
{
    public static class Logger
    {
        public static Action<string> LogCallback { get; set; }

        public static void Log(string message)
        {
            var callback = LogCallback;
            if (callback != null)
            {
                callback(message);
            }
        }
    }
}
