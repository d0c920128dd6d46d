// Stand-in for the Unity engine (not available here): Application, PlayerPrefs, Time, Input, Debug, Physics, Resources and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11,
    }

    public enum SystemLanguage
    {
        Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown,
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }

        static void Write(string level, object message)
        {
            var o = message as Object;
            string text = message == null ? "Null" : (!ReferenceEquals(o, null) && o.m_Destroyed ? "null" : message.ToString());
            Console.WriteLine("[" + level + "] " + OneLine(text));
        }

        internal static string OneLine(string s)
        {
            return s == null ? "" : s.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is the same unscaled frame time as unscaledDeltaTime, because this stub has no
        /// Time.timeScale; Unity scales deltaTime by it.
        /// </summary>
        public static float deltaTime { get { return EngineHost.FrameTime; } }
        public static float unscaledTime { get { return EngineHost.time; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
    }

    public static class Input
    {
        /// <summary>True during the frame after EngineHost.PressKey(key).</summary>
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }

    public static class Physics
    {
        /// <summary>
        /// Plain 2D pick: the enabled BoxCollider of an active scene object on a layer in the mask whose world box
        /// (centre = position, half size = size * lossyScale / 2) holds the ray origin's x,y. Boxes ahead
        /// along the ray win over those behind it; the nearest wins; ties go to the earlier object.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            BoxCollider best = null;
            bool bestAhead = false;
            float bestDist = float.MaxValue;
            var o = ray.origin;
            float dz = ray.direction.z;
            foreach (var go in EngineHost.objects)
            {
                if (go.m_Destroyed || (layerMask & (1 << go.m_Layer)) == 0 || go.IsAsset || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                {
                    var box = c as BoxCollider;
                    if (box == null || box.m_Destroyed || !box.enabled) continue;
                    var ls = go.transform.lossyScale;
                    var centre = go.transform.position;
                    // Only the ray origin's x and y are tested against the box, and the
                    // direction's x and y are ignored, so a slanted ray picks what a straight one
                    // would. Unity intersects the ray with the collider in 3D along its direction,
                    // for every collider type.
                    if (Math.Abs(o.x - centre.x) > Math.Abs(box.size.x * ls.x) / 2f) continue;
                    if (Math.Abs(o.y - centre.y) > Math.Abs(box.size.y * ls.y) / 2f) continue;
                    float along = dz == 0f ? 0f : (centre.z - o.z) * Math.Sign(dz);
                    float half = Math.Abs(box.size.z * ls.z) / 2f;
                    bool ahead = along >= -half;
                    float dist = Math.Abs(along);
                    if (ahead && along > maxDistance + half) continue;
                    if (best == null || (ahead && !bestAhead) || (ahead == bestAhead && dist < bestDist))
                    {
                        best = box;
                        bestAhead = ahead;
                        bestDist = dist;
                    }
                }
            }
            if (best == null) return false;
            // Only the collider is filled in; the hit point, normal and distance stay at their
            // defaults here, whereas Unity sets them too.
            hitInfo.m_Collider = best;
            return true;
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tilemap-rpg");
                if (dir.Length > 1) dir = dir.TrimEnd('/', '\\');
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        static string BaseDir { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string dataPath { get { return BaseDir + "/Data"; } }
        public static string streamingAssetsPath { get { return BaseDir + "/StreamingAssets"; } }
        /// <summary>
        /// Fixed to false here; Unity answers true when running in the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always Android here, whatever the machine; Unity reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "en": case "iv": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static string loadedLevelName { get { return EngineHost.loadedLevelName; } }

        /// <summary>Takes effect at the end of the current frame (at once outside a frame).</summary>
        public static void LoadLevel(string name)
        {
            if (!EngineHost.HasScene(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            EngineHost.RequestLevel(name, null);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            if (!EngineHost.HasScene(levelName))
            {
                Debug.LogError("Level '" + levelName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return AsyncOperation.Finished();
            }
            var op = new LevelLoadOperation(levelName);
            EngineHost.ticking.Add(op);
            return op;
        }

        /// <summary>
        /// Sends OnApplicationQuit to the scene's components, sets EngineHost.quit, then takes every
        /// object down (OnDisable, OnDestroy): the scene's first, then those kept across scenes.
        /// </summary>
        public static void Quit()
        {
            if (EngineHost.quit) return;
            foreach (var go in EngineHost.SceneObjects())
                foreach (var c in go.m_Components.ToArray())
                {
                    var m = Callbacks.For(c.GetType()).OnApplicationQuit;
                    if (m != null && c.m_Awoken && !c.m_Destroyed) EngineHost.Call(c, m, null);
                }
            EngineHost.quit = true;
            EngineHost.DestroyRoots(false);
            EngineHost.DestroyRoots(true);
        }

        /// <summary>
        /// Only prints the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
    }

    /// <summary>Kept in persistentDataPath/playerprefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        internal static bool s_Loaded;
        static string s_Path;
        static JObject s_Data = new JObject();

        static JObject Data
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (!s_Loaded || path != s_Path)
                {
                    s_Loaded = true;
                    s_Path = path;
                    s_Data = new JObject();
                    try
                    {
                        if (File.Exists(path))
                        {
                            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { FloatParseHandling = FloatParseHandling.Double })
                                s_Data = JObject.Load(reader);
                        }
                    }
                    catch (Exception) { s_Data = new JObject(); }
                }
                return s_Data;
            }
        }

        static void Write()
        {
            var data = Data;
            File.WriteAllText(s_Path, data.ToString(Formatting.Indented));
        }

        public static bool HasKey(string key) { return Data[key] != null; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            var t = Data[key];
            return t != null && t.Type == JTokenType.Integer ? (int)t : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            var t = Data[key];
            return t != null && t.Type == JTokenType.String ? (string)t : defaultValue;
        }

        public static void SetInt(string key, int value) { Data[key] = new JValue((long)value); Write(); }
        public static void SetString(string key, string value) { Data[key] = new JValue(value ?? ""); Write(); }
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is unloaded and the operation returned is already finished, whereas Unity frees
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Finished(); }

        /// <summary>A TextAsset from Resources/&lt;path&gt;.json (or .txt / .bytes) beside the program, else null.</summary>
        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var ext in new[] { ".json", ".txt", ".bytes" })
            {
                var file = baseName + ext;
                if (!File.Exists(file)) continue;
                var ta = new TextAsset(File.ReadAllBytes(file));
                ta.name = Path.GetFileName(path);
                return ta;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}
