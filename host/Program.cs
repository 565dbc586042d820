using System;
using UnityEngine;

/// <summary>
/// Plays Unity's part: names the build list, loads the scene the argument names (0 by default)
/// and feeds standard input to the engine's command reader.
/// </summary>
public static class Program
{
    public static readonly string[] BuildList = { "Scenes/Loading.json", "Scenes/Main.json", "Scenes/UIDemo.json" };

    public static void Main(string[] args)
    {
        Engine.BuildList = BuildList;
        Engine.Run(args.Length > 0 ? int.Parse(args[0]) : 0, Console.In);
    }
}
