// Test helper: each test boots the start program's scenes afresh and plays them with typed commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
    protected Play()
    {
        Scenes.Boot();
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Runs typed commands, one a line, and returns what the game printed.</summary>
    protected static string Do(params string[] commands)
    {
        var output = new StringWriter();
        TextWriter saved = Console.Out;
        Console.SetOut(output);
        try { foreach (string c in commands) Program.Do(c); }
        finally { Console.SetOut(saved); }
        return output.ToString();
    }

    protected static GameObject Find(string name) => Engine.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
}
