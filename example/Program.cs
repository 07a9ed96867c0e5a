using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the engine's part for the example scene. Each line of standard input is one second of play
/// (60 frames) holding the buttons and axes it names (-Name holds an axis at -1), or `wheel N`,
/// which clicks weapon-wheel button N. After each line it prints one status line; what the scripts
/// log, and a wheel line that names no button, go to standard error.
/// </summary>
public static class Program
{
    public static void Main()
    {
        TextWriter status = Console.Out;
        Console.SetOut(Console.Error);
        World.Reset();
        var scene = ExampleScene.Build();

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            World.ReleaseAll();
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            bool wheel = words.Length == 2 && words[0] == "wheel";
            int button = -1;
            bool click = wheel && int.TryParse(words[1], out button) && button >= 0 && button < scene.Gun.wheelButtons.Length;
            if (wheel && !click)
                Console.Error.WriteLine("wheel " + words[1] + ": the weapon wheel has buttons 0 to " + (scene.Gun.wheelButtons.Length - 1));
            if (!wheel)
                foreach (string word in words)
                    if (word.StartsWith("-")) World.Hold(word.Substring(1), -1);
                    else World.Hold(word);

            // The click lands after the second's first frame, once the scene has started.
            World.Step();
            if (click) scene.Gun.wheelButtons[button].onClick.Invoke();
            World.Run(59 / 60f);
            // A death reloads scene 0, which is this scene.
            if (!scene.Player) scene = ExampleScene.Build();
            status.WriteLine(scene.Status());
            status.Flush();
        }
    }
}
