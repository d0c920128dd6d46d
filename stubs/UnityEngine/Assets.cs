// Stand-in for the Unity engine (not available here): plain holders - Collider, BoxCollider, Renderer, Material, Shader, Texture, TextAsset, AudioClip, AudioSource, Camera, GUITexture.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Not a Behaviour: enabled has no lifecycle.</summary>
    public class Collider : Component
    {
        internal bool m_Enabled = true;
        internal bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    }

    public class BoxCollider : Collider
    {
        internal Vector3 m_Size = Vector3.one;
        internal Vector3 m_Center;

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
    }

    /// <summary>Holds one material unless told otherwise.</summary>
    public class Renderer : Component
    {
        internal bool m_Enabled = true;
        internal Material[] m_Materials;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        Material[] Mats
        {
            get
            {
                if (m_Materials == null) m_Materials = new[] { new Material(Shader.Find("Default")) };
                return m_Materials;
            }
        }

        public Material material
        {
            get { return Mats.Length > 0 ? Mats[0] : null; }
            set { SetFirst(value); }
        }

        public Material sharedMaterial
        {
            get { return Mats.Length > 0 ? Mats[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get { return (Material[])Mats.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Mats.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        void SetFirst(Material m)
        {
            if (Mats.Length == 0) m_Materials = new[] { m };
            else m_Materials[0] = m;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    public class Texture : Object
    {
        public Texture() { }
        public Texture(string name) { this.name = name; }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Play prints "[audio] play CLIPNAME" (when it has a clip and is active and enabled).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            isPlaying = true;
            Console.WriteLine("[audio] play " + clip.name);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Console.WriteLine("[audio] play " + clip.name);
        }

        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled Camera on an active scene object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.objects)
                {
                    if (go.m_Destroyed || go.m_Tag != "MainCamera" || go.IsAsset || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }
    }

    public class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture { get; set; }
    }
}
