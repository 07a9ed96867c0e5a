/*
 * Checks the camera image effects and other visual scripts, each built in a fresh world, switched
 * on and run for some frames or seconds. Camera effects go through OnCamera, which puts the effect
 * on a camera drawing into a 1920x1080 texture. The tests then read that texture's blits record,
 * treating each Key as the texture copied in and each Value as the material used, and follow the
 * Keys backward through any intermediate buffers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests : WorldTest
{
    // A camera rendering into a 1920x1080 target, with the given effect on it.
    static T OnCamera<T>(out RenderTexture target, System.Action<T> set = null) where T : Component
    {
        var g = Make("Camera", null, Vector3.zero, "MainCamera");
        var cam = g.AddComponent<Camera>();
        cam.targetTexture = target = new RenderTexture(1920, 1080, 24);
        // The effect is added and configured while the root is still inactive, so its fields are
        // set before Start switches it on.
        var effect = Add(g, set);
        Start(g);
        return effect;
    }

    [Fact]
    public void BoxBlurDownsamplesBlursAndReleasesEveryBuffer()
    {
        var mat = new Material(new Shader("Blur"));
        OnCamera<BoxBlur>(out var target, b => { b.BlurMaterial = mat; b.DownRes = 2; b.Iterations = 3; });
        Frames(1);

        // The target gets exactly one blit, and its Key is the last buffer in the blur chain.
        var pass = (RenderTexture)target.blits.Single().Key;
        int passes = 0;
        // Walks backward while each buffer was last written with the blur material, so passes
        // counts only blur passes and is expected to match Iterations.
        for (; pass.blits.Last().Value == mat; passes++)
        {
            // With DownRes 2, every blur buffer is expected at 480x270, a quarter of 1920x1080 in
            // each direction.
            Assert.Equal((480, 270), (pass.width, pass.height));
            pass = (RenderTexture)pass.blits.Last().Key;
        }
        Assert.Equal(3, passes);
        Assert.Equal(0, World.LiveTemporaries);
    }

    [Fact]
    public void BrightnessEffectSetsItsMaterialAndBlitsWithIt()
    {
        var fx = OnCamera<BrightnessEffect>(out var target, b => b.shader = new Shader("Brightness"));
        fx.SetBrightness(1.5f);
        fx.SetContrast(0.5f);
        Frames(1);
        var mat = target.blits.Single().Value;
        Assert.Equal(1.5f, mat.GetFloat("_Brightness"));
        Assert.Equal(0.5f, mat.GetFloat("_Contrast"));
    }

    [Fact]
    public void CustomImageEffectBlitsWithItsMaterialOrPassesThrough()
    {
        var fx = OnCamera<CustomImageEffect>(out var target);
        Frames(1);
        Assert.Null(target.blits.Single().Value);
        fx.EffectMaterial = new Material(new Shader("Custom"));
        Frames(1);
        // The record still holds the first frame's blit, so the second frame's entry is the last
        // one rather than the only one.
        Assert.Equal(fx.EffectMaterial, target.blits.Last().Value);
    }

    [Fact]
    public void ScannerEffectSpreadsTheScanAndRendersDepth()
    {
        var mat = new Material(new Shader("Scanner"));
        OnCamera<ScannerEffect>(out _, s => s.mat = mat);
        Frames(1);
        Assert.Equal(DepthTextureMode.Depth, Camera.main.depthTextureMode);
        World.Hold("C");
        Seconds(2);
        // Two seconds of holding C are expected to spread the scan to about 10, roughly five units
        // a second, with some slack for frame steps.
        Assert.InRange(mat.GetFloat("_ScanDistance"), 9.8f, 10.1f);
    }

    [Fact]
    public void RenderDepthAsksForDepthNormals()
    {
        OnCamera<RenderDepth>(out _);
        // No frame is stepped after Start, so the depth mode must already be set when the
        // component is switched on.
        Assert.Equal(DepthTextureMode.DepthNormals, Camera.main.depthTextureMode);
    }

    [Fact]
    public void DynamicShadowsAreHardOnlyWhenSavedAsOn()
    {
        // A saved 1 gives hard shadows and a saved 0 gives none; -1 stands for no saved key at
        // all, which also gives none.
        foreach (var (key, shadows) in new[] { (1, LightShadows.Hard), (0, LightShadows.None), (-1, LightShadows.None) })
        {
            World.Reset();
            if (key >= 0) PlayerPrefs.SetInt("DynamicShadows", key);
            var g = Make("Sun");
            var light = g.AddComponent<Light>();
            g.AddComponent<DynamicShadows>();
            Start(g);
            Frames(1);
            Assert.Equal(shadows, light.shadows);
        }
    }

    [Fact]
    public void EarthWobbleEffectDriftsAroundItsScale()
    {
        var g = Make("Earth");
        g.AddComponent<EarthWobbleEffect>().scale = 2;
        Start(g);
        // The first three seconds are skipped, and then each of ten samples taken half a second
        // apart must keep every axis within 0.15 of 2.
        Seconds(3);
        for (int i = 0; i < 10; i++)
        {
            Seconds(0.5f);
            Vector3 s = g.transform.localScale;
            foreach (float v in new[] { s.x, s.y, s.z }) Assert.InRange(v, 1.85f, 2.15f);
        }
    }

    [Fact]
    public void GifPlayerShowsFramesInOrderAndWrapsOrStops()
    {
        foreach (bool loop in new[] { true, false })
        {
            World.Reset();
            var mat = new Material(new Shader("TV"));
            var g = Make("TV");
            Add<GifPlayer>(g, p => { p.folderName = "Gif"; p.loop = loop; p.mat = new[] { mat }; p.speed = 0.1f; });
            Start(g);
            var shown = new List<string>();
            for (int i = 0; i < 120; i++)
            {
                Frames(1);
                if (shown.LastOrDefault() != mat.mainTexture.name) shown.Add(mat.mainTexture.name);
            }
            // When looping, only the first eleven changes are checked, since how many fit into 120
            // frames depends on frame timing. Without looping, the player stops on the last frame.
            if (loop) Assert.Equal("bcdabcdabcd", string.Concat(shown).Substring(0, 11));
            else Assert.Equal("bcd", string.Concat(shown));
        }
    }

    [Fact]
    public void GuiSlideShowFadesEachSlideInTurn()
    {
        var g = Make("Slides");
        var slides = new[] { Make("S0", g.transform).AddComponent<GUITexture>(), Make("S1", g.transform).AddComponent<GUITexture>(), Make("S2", g.transform).AddComponent<GUITexture>() };
        Add<GuiSlideShow>(g, s => s.backgrounds = slides);
        Start(g);
        Seconds(1);
        Assert.Equal(1, slides[0].color.a);
        Seconds(5);
        // Alphas are rounded to tenths to absorb frame stepping. Five seconds on, slide 1 is fully
        // shown and slide 2 is already half faded in.
        Assert.Equal(new[] { 0f, 1f, 0.5f }, slides.Select(s => Mathf.Round(s.color.a * 10) / 10));
        Seconds(5);
        Assert.Equal(new[] { 0f, 0f, 1f }, slides.Select(s => Mathf.Round(s.color.a * 10) / 10));
        // The step after the last slide: it fades out while none fades in; then slide 0 again.
        Seconds(5.5f);
        Assert.Equal(new[] { 0f, 0f, 0f }, slides.Select(s => Mathf.Round(s.color.a * 10) / 10));
        Seconds(5);
        Assert.Equal(new[] { 1f, 0f, 0f }, slides.Select(s => Mathf.Round(s.color.a * 10) / 10));
    }
}
