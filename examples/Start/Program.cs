// The host's part of the start: does what the engine does for GameLogic and no more. It sets the
// screen and the persistent data folder, adds GameLogic to a new GameObject and plays frames.
// Arguments: [width] [height] [persistent folder] [frames]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        int width = args.Length > 0 ? int.Parse(args[0]) : 1080;
        int height = args.Length > 1 ? int.Parse(args[1]) : 2340;
        string folder = Path.GetFullPath(args.Length > 2 ? args[2] : "persistent");
        int frames = args.Length > 3 ? int.Parse(args[3]) : 120;

        Directory.CreateDirectory(folder);
        Screen.SetResolution(width, height, true);
        Application.persistentDataPath = folder;
        new GameObject("GameLogic").AddComponent<GameLogic>();
        EnginePlayer.Run(frames);
    }
}
