using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh run of the program: the example's scenes on the stand-in, its own
/// PlayerPrefs file, and what it prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly StringWriter printed = new StringWriter();
    private readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        NewRun();
        UnityEngine.Random.InitState(1);
        Console.SetOut(printed);
        Host.Start();
    }

    protected string Printed
    {
        get { return printed.ToString(); }
    }

    private static Dictionary<FieldInfo, object> firstValues;

    /// <summary>
    /// Every static of the game and the stand-in back to its first value, as a new run of the
    /// program has them (a new object where it was one); PlayerPrefs stay in the file.
    /// </summary>
    protected void NewRun()
    {
        if (firstValues == null)
        {
            firstValues = new[] { typeof(Game), typeof(GameObject) }.SelectMany(a => a.Assembly.GetTypes())
                .Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains('<'))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        }
        foreach (var first in firstValues)
        {
            object value = first.Value;
            bool shared = value == null || value is string || value.GetType().IsValueType;
            first.Key.SetValue(null, shared ? value : Activator.CreateInstance(value.GetType(), true));
        }
        PlayerPrefs.path = prefs;
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Run(command);
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// Runs frames until the text has been printed that many times, at most a minute.
    /// </summary>
    protected void WaitFor(string text, int times = 1)
    {
        for (float t = 0; t < 60 && Count(Printed, text) < times; t += Host.Frame) Engine.Step(Host.Frame);
        Assert.Equal(times, Count(Printed, text));
    }

    protected static int Count(string text, string part)
    {
        return text.Split(part).Length - 1;
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }
}
