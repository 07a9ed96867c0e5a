using System;
using UnityEngine;
using Xunit;

// The tests share one engine world, so they never run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world, builds objects the way a scene loads them and steps frames.
/// It fails when the scripts logged an exception; a test that provokes one checks and clears it.
/// </summary>
public abstract class WorldTest : IDisposable
{
    protected WorldTest() => World.Reset();

    public void Dispose() => Assert.Empty(World.Errors);

    /// <summary>A new object under parent (or an inactive root, switched on by Start).</summary>
    protected static GameObject Make(string name, Transform parent = null, Vector3 position = default, string tag = "Untagged") =>
        ExampleScene.Make(name, parent, position, tag);

    protected static T Add<T>(GameObject g, Action<T> set = null) where T : Component
    {
        var c = g.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    protected static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        var b = g.AddComponent<BoxCollider>();
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    /// <summary>Switches the roots on, as a loaded scene starts.</summary>
    protected static void Start(params GameObject[] roots)
    {
        foreach (var r in roots) r.SetActive(true);
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) World.Step(); }
    protected static void Seconds(float s) => World.Run(s);
}

public static class Find
{
    public static GameObject[] Named(string name) => System.Linq.Enumerable.ToArray(
        System.Linq.Enumerable.Where(World.objects, g => g.name == name));
}
