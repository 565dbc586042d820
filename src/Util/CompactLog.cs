using System.Collections.Generic;
using UnityEngine;

namespace Util.Debugger
{
    /// <summary>Gathers log lines under a key and writes them as one log entry.</summary>
    public static class CompactLog
    {
        private static readonly Dictionary<string, List<string>> logs = new Dictionary<string, List<string>>();

        public static void Log(string key, string line)
        {
            if (!logs.ContainsKey(key))
            {
                logs.Add(key, new List<string>());
            }
            logs[key].Add(line);
        }

        /// <summary>Writes the lines gathered under key as one Debug.Log and forgets them.</summary>
        public static void WriteLogToConsole(string key)
        {
            if (logs.ContainsKey(key))
            {
                Debug.Log(key + "\n" + string.Join("\n", logs[key]));
                logs.Remove(key);
            }
        }
    }
}
