// Stand-in for the engine's Time, Input, Application, Screen, PlayerPrefs (kept in memory),
// SceneManager, Resources (files under Resources/ beside the program) and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)World.time;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public enum KeyCode { C, Escape, Space, Tab, Menu, LeftShift, UpArrow, DownArrow }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    // Buttons, keys and axes share one table of held names (World.Hold); a key is held under its
    // KeyCode name, and names match whatever their case.
    public static class Input
    {
        internal static readonly Dictionary<string, float> values = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, float> previous = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        internal static Touch[] touchList = new Touch[0];

        /// <summary>
        /// A name never held reads 0 here, and as false in every button and key check, while Unity
        /// throws an ArgumentException for an axis or button not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => values.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;
        public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !previous.ContainsKey(buttonName);
        public static bool GetButtonUp(string buttonName) => !GetButton(buttonName) && previous.ContainsKey(buttonName);
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetKey(string name) => GetButton(name);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKeyDown(string name) => GetButtonDown(name);
        public static Touch[] touches => touchList;

        internal static void EndFrame() =>
            previous = values.Where(p => p.Value != 0).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
        internal static void Clear() { values.Clear(); previous.Clear(); touchList = new Touch[0]; }
    }

    public static class Application
    {
        public static bool isMobilePlatform { get; internal set; }
        public static void Quit() => World.HasQuit = true;
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        internal static void Reset() { width = 1920; height = 1080; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class Resources
    {
        /// <summary>Each file of Resources/path beside the program, in name order, as a texture.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(dir) || !typeof(Texture).IsAssignableFrom(systemTypeInstance)) return new Object[0];
            // The files are never read: each texture is 0 by 0 and carries only the file's name
            // without its extension, where Unity loads the asset itself.
            return Directory.GetFiles(dir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
                .Select(f => (Object)new Texture2D(0, 0) { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public class WWW
    {
        readonly Task<string> request;

        // The GET goes through .NET's default proxy (HttpClient.DefaultProxy).
        public WWW(string url)
        {
            request = Task.Run(async () =>
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var response = await client.GetAsync(url))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            });
        }

        public bool isDone => request.IsCompleted;
        public string error => !request.IsCompleted ? null : request.IsFaulted ? request.Exception.GetBaseException().Message : request.IsCanceled ? "Request timed out" : null;
        public string text => request.IsCompletedSuccessfully ? request.Result : "";
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        public Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    // Loading clears every object at the end of the frame and makes that scene the active one.
    public static class SceneManager
    {
        internal static Scene active = new Scene("Scene0", 0);
        public static Scene GetActiveScene() => active;
        public static void LoadScene(int sceneBuildIndex) => World.pendingScene = new Scene("Scene" + sceneBuildIndex, sceneBuildIndex);
        public static void LoadScene(string sceneName) => World.pendingScene = new Scene(sceneName, -1);
    }
}
