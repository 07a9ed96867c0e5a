// Stand-in for the engine's rendering, sound and animation types (Camera, Material, textures,
// Graphics.Blit, Renderer, Light, GUITexture, TextMesh, ParticleSystem, audio, Animator, Gizmos,
// Debug). Plain: they keep what is set; there is no renderer and no audio. Blit records what was
// drawn into the destination, temporaries are counted so a leak shows, and the Animator keeps
// layer weights, parameters and one state per layer whose normalizedTime counts seconds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Values set on these types are kept for later reads, and World holds the shared counters and
    /// clock they use. Animator state times come from World.time, and temporary render textures
    /// change World.LiveTemporaries.
    /// </summary>
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public enum LightShadows { None, Hard, Soft }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones { LeftShoulder = 11 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;
        public DepthTextureMode depthTextureMode;
        public RenderTexture targetTexture;

        public static Camera main => World.components.OfType<Camera>()
            .FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled && c.tag == "MainCamera");
    }

    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : default;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>What was blitted into this texture, in order, with the material used.</summary>
        public readonly List<KeyValuePair<Texture, Material>> blits = new List<KeyValuePair<Texture, Material>>();

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture GetTemporary(int width, int height)
        {
            World.LiveTemporaries++;
            return new RenderTexture(width, height, 0);
        }
        /// <summary>
        /// The argument is ignored and only the count drops, so releasing one texture twice lowers
        /// it twice. Unity returns that texture to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) => World.LiveTemporaries--;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        /// <summary>
        /// A null destination records nothing, unlike Unity, which then draws to the screen.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) =>
            dest?.blits.Add(new KeyValuePair<Texture, Material>(source, mat));
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Behaviour { }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public float startSpeed = 5;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, even with no clip, unlike Unity, which clears it when
        /// playback ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour { }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        class State { public string name = ""; public double start; public float fade; }
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<int, State> states = new Dictionary<int, State>();
        readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        readonly Dictionary<AvatarIKGoal, float> ikWeights = new Dictionary<AvatarIKGoal, float>();

        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;
        public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1 : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;

        // Layer -1 (any layer) is layer 0 here.
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = 0) =>
            states[Math.Max(layer, 0)] = new State { name = stateName, start = World.time - normalizedTime, fade = transitionDuration };
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0) => CrossFade(stateName, 0, layer, fixedTime);

        State Layer(int layer)
        {
            if (!states.TryGetValue(layer, out var s)) states[layer] = s = new State { start = 0 };
            return s;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var s = Layer(layerIndex);
            return new AnimatorStateInfo(s.name, (float)(World.time - s.start));
        }
        public bool IsInTransition(int layerIndex) => World.time - Layer(layerIndex).start < Layer(layerIndex).fade;

        /// <summary>
        /// Finds a descendant named after the enum value, unlike Unity, which looks the bone up in
        /// the humanoid avatar.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => transform.FindDeep(humanBoneId.ToString());
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[goal] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => ikPositions.TryGetValue(goal, out var p) ? p : Vector3.zero;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikWeights[goal] = value;
        public float GetIKPositionWeight(AvatarIKGoal goal) => ikWeights.TryGetValue(goal, out var w) ? w : 0;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception)
        {
            World.Errors.Add(exception);
            Console.Error.WriteLine(exception);
        }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
