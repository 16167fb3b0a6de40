// The start: does Unity's part for this game (first scene, frame loop, typed input) in a console.
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PLAY_DATA");
        if (string.IsNullOrEmpty(data))
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PocketRogues");
        Boot.Start(data, args.Length > 1 ? args[1] : "mainMenu");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line.Trim()))
                break;
        }
        UnityEngine.Host.Quit();
    }
}
