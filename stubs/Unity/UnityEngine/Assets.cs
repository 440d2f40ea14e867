// Stand-in for the Unity engine: assets (Texture2D, Sprite, Material, AudioClip), AudioSource,
// Resources, WWW and JsonUtility.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        // Decodes PNG/JPG bytes and takes the image's size; false when they are no image.
        public bool LoadImage(byte[] data)
        {
            try
            {
                // Only the width and height are kept here; Unity also loads the decoded pixels
                // into the texture.
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                m_Width = image.Width;
                m_Height = image.Height;
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader) { name = shader.name; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var v) ? v : 0f; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        // Every clip started by Play or PlayOneShot, oldest first.
        public readonly List<AudioClip> played = new List<AudioClip>();

        public bool isPlaying { get; private set; }
        /// <summary>
        /// The delay is ignored and isPlaying stays true until Stop, whereas in Unity it turns
        /// false once the clip has finished.
        /// </summary>
        public void Play(ulong delay) { isPlaying = true; played.Add(clip); }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { played.Add(clip); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Registered prefabs; art (Sprite, Texture2D) is a blank placeholder named after the path.
        public static Object Load(string path, Type type)
        {
            // Any path gives a 100x100 placeholder here, cached per type and path, while Unity
            // returns null for an asset that does not exist.
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture))
            {
                var key = type.Name + ":" + path;
                if (!s_Placeholders.TryGetValue(key, out var art))
                {
                    var texture = new Texture2D(100, 100) { name = path };
                    art = type == typeof(Sprite) ? new Sprite { name = path, texture = texture } : texture;
                    s_Placeholders[key] = art;
                }
                return art;
            }
            var prefab = Engine.Prefab(path);
            if (prefab == null) return null;
            if (type.IsInstanceOfType(prefab)) return prefab;
            return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
        }
    }

    public class WWW
    {
        readonly byte[] m_Bytes;

        internal WWW(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public Texture2D textureNonReadable
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(m_Bytes);
                return texture;
            }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }
}
