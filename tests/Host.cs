// The host's part for the tests: a fresh player for each test, as a new start of the engine
// gives, a new persistent folder, and the log lines the engine reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    public static readonly List<string> Logs = new List<string>();

    /// <summary>Ends the last test's scene and kept assemblies, and starts logging anew.</summary>
    public static string Start(int width = 1080, int height = 2340)
    {
        EnginePlayer.Reset();
        ((IDictionary)typeof(Plugin.AssemblyManager).GetField("m_Assembly", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Logs.Clear();
        Application.logMessageReceived += (message, stack, type) => Logs.Add(type + ": " + message);
        Screen.SetResolution(width, height, true);
        string folder = Path.Combine(Path.GetTempPath(), "client-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
        return folder;
    }
}

static class Peek
{
    /// <summary>A field the project keeps to itself, read as the engine's inspector would.</summary>
    public static T Field<T>(object owner, string name)
    {
        System.Type type = owner as System.Type ?? owner.GetType();
        for (; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return (T)field.GetValue(owner is System.Type ? null : owner);
            }
        }
        throw new System.ArgumentException(name);
    }
}
