/*
 * Drives the example scene end to end: once by holding inputs on a built scene, and once by
 * feeding lines to Program.Main with all three console streams redirected.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExampleTests : WorldTest
{
    [Fact]
    public void ScriptedInputReachesTheStatus()
    {
        var scene = ExampleScene.Build();
        World.Hold("Vertical");
        Seconds(1);
        World.ReleaseAll();
        Assert.True(scene.Player.transform.position.z > 1);

        scene.Gun.wheelButtons[0].onClick.Invoke();
        World.Hold("E");
        Seconds(1);

        string status = scene.Status();
        Assert.Contains("aiming=True weapon=0", status);
    }

    [Fact]
    public void AWheelLineNamingNoButtonIsToldAndPlayed()
    {
        // The real streams are kept so that the finally block restores them even when Main throws.
        TextReader input = Console.In;
        TextWriter output = Console.Out, error = Console.Error;
        var status = new StringWriter();
        var notes = new StringWriter();
        try
        {
            Console.SetIn(new StringReader("wheel 9\nwheel x\nVertical\n"));
            Console.SetOut(status);
            Console.SetError(notes);
            Program.Main();
        }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
            Console.SetError(error);
        }
        // One status line is expected for each input line, and one note on standard error for each
        // of the two wheel lines.
        Assert.Equal(3, status.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.Equal(2, notes.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
    }
}
