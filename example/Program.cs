using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: loads the scene, runs the player loop and taps the buttons named on standard input,
/// one a line; after each line it prints the buttons on screen that can be tapped.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scene.Load();
        RunASecond();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length > 0 && !Scene.Tap(line))
                Console.WriteLine(line + " is not on screen or cannot be tapped");
            RunASecond();
        }
    }

    // Frames are paced in real time too, so Firebase's background tasks get the time they need.
    static void RunASecond()
    {
        for (float t = 0; t < 1; t += PlayerLoop.FrameTime)
        {
            PlayerLoop.Run(PlayerLoop.FrameTime);
            Thread.Sleep(10);
        }
        Console.WriteLine("On screen: " + string.Join(", ", Scene.OnScreen()));
    }
}
