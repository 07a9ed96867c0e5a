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
        Assert.Empty(World.Errors);
    }
}
