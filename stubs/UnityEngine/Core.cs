// Stand-in for UnityEngine's core services and components (CoreModule, AnimationModule,
// AudioModule, InputLegacyModule): Time, PlayerPrefs, Resources, Debug, Application, Cursor,
// Input, Shader, Material, Renderer, Camera, RenderSettings, Animator and AudioSource. Nothing is
// drawn and no clip plays: each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine.Audio;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
    }

    /// <summary>Serves what the host put into Resources (Stubs.Engine.AddResource).</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
            => Engine.LoadResources<T>(p => p == path).FirstOrDefault();

        public static T[] LoadAll<T>(string path) where T : Object
            => Engine.LoadResources<T>(p => path == "" || p == path || p.StartsWith(path.TrimEnd('/') + "/")).ToArray();
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output through Console, not to Unity's console or log file.
        /// LogException writes to standard error instead.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public static class Application
    {
        /// <summary>
        /// Always false in this stub, whereas Unity gives true while running inside the Editor.
        /// </summary>
        public static bool isEditor => false;

        /// <summary>Sends OnApplicationQuit to every script; the host decides when to stop.</summary>
        public static void Quit()
        {
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                Engine.Send(behaviour, "OnApplicationQuit");
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Input
    {
        /// <summary>What the host set for the axis (Stubs.Engine.SetAxis), 0 otherwise.</summary>
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out var v) ? v : 0;
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, float> globals = new();

        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out var v) ? v : 0;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new();
        readonly Dictionary<string, Vector2> offsets = new();

        /// <summary>The stand-in has no shaders; null makes a blank material.</summary>
        public Material(Shader shader) { name = "Material"; }

        public Material(Material source)
        {
            name = source.name;
            colors = new(source.colors);
            offsets = new(source.offsets);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var o) ? o : default;
    }

    public class Renderer : Component
    {
        Material[] shared = Array.Empty<Material>();
        bool instanced;

        public bool enabled = true;

        public Material sharedMaterial
        {
            get => shared.FirstOrDefault();
            set => sharedMaterials = shared.Length > 1 ? shared.Skip(1).Prepend(value).ToArray() : new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = (Material[])value.Clone(); instanced = false; }
        }

        /// <summary>
        /// The renderer's own copies, made on first use and kept, in a new array each call.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = shared.Select(m => m == null ? null : new Material(m)).ToArray();
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }

        public Material material => materials.FirstOrDefault();
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class Gradient { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float aspect = 16f / 9;

        /// <summary>The first enabled camera tagged MainCamera in the scene.</summary>
        public static Camera main
            => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        /// <summary>Perspective projection: (0,0) bottom left, (1,1) top right, z the depth.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new(0.5f + local.x / (local.z * tan * aspect) / 2, 0.5f + local.y / (local.z * tan) / 2, local.z);
        }
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential,
        ExponentialSquared
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogEndDistance { get; set; } = 300;
    }

    /// <summary>Keeps parameters and layer weights; no state machine runs and no events fire.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new();
        readonly Dictionary<int, float> weights = new();

        public float speed = 1;

        /// <summary>Stable for a name within and across runs (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));

        /// <summary>A trigger stays set, as no transition consumes it here; GetBool reads it.</summary>
        public void SetTrigger(string name) => parameters[StringToHash(name)] = true;

        public void SetLayerWeight(int layerIndex, float weight) => weights[layerIndex] = weight;
        /// <summary>
        /// A layer that was never set reads 0 here, layer 0 included, whereas Unity reports the
        /// base layer's weight as 1.
        /// </summary>
        public float GetLayerWeight(int layerIndex) => weights.TryGetValue(layerIndex, out var w) ? w : 0;
    }

    public class AudioClip : AudioResource
    {
        public float length { get; internal set; }
    }

    /// <summary>Plays nothing; it is playing from Play until the clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        float endTime = float.NegativeInfinity;

        public AudioResource resource;
        public float volume = 1;
        public float pitch = 1;
        public float spatialBlend;

        public AudioClip clip { get => resource as AudioClip; set => resource = value; }

        public bool isPlaying => Time.time < endTime;

        /// <summary>
        /// The playing span is the clip's length whatever the pitch is, while in Unity a higher
        /// pitch shortens playback and a lower one lengthens it. With no clip, endTime becomes
        /// Time.time, so isPlaying is false at once.
        /// </summary>
        public void Play() => endTime = Time.time + (clip?.length ?? 0);

        public void PlayOneShot(AudioClip oneShot) => endTime = MathF.Max(endTime, Time.time + (oneShot?.length ?? 0));
    }
}

namespace UnityEngine.Audio
{
    public class AudioResource : Object { }
}
