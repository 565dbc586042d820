using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valrolia.Tests
{
    /// <summary>
    /// Starts a build scene through the stand-in engine as the host does, with a PlayerPrefs file of
    /// its own, and types commands.
    /// </summary>
    public sealed class Session
    {
        public readonly string Prefs;

        public Session(int scene = 0, string prefs = null)
        {
            Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Prefs);
            Engine.BuildList = Program.BuildList;
            Engine.Reset();
            UnityEngine.Random.InitState(7);
            Capture(() => SceneManager.LoadScene(scene));
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands) => Capture(() => { foreach (var c in commands) Engine.Execute(c); });

        public string Show() => Do("show");

        /// <summary>The first shown line whose path ends with the given one, or null.</summary>
        public string Line(string path) => Show().Split('\n').FirstOrDefault(l => l.Split(' ')[0].EndsWith(path));

        public int Errors => Engine.ErrorCount;

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        private static string Capture(Action action)
        {
            var old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }
    }
}
