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

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    }

    /// <summary>Holds one material.</summary>
    public class Renderer : Component
    {
        internal Material[] m_Materials;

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
            // Returns the same instance as sharedMaterial, unlike Unity's renderer.material, which
            // makes a copy of the material for this renderer the first time it is read.
            get { return Mats.Length > 0 ? Mats[0] : null; }
        }

        public Material sharedMaterial
        {
            get { return Mats.Length > 0 ? Mats[0] : null; }
        }

        public Material[] materials
        {
            get { return (Material[])Mats.Clone(); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Mats.Clone(); }
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (name == null) return null;
            // An unknown name makes and keeps a new shader, so Find gives null only for a null
            // name; Unity returns null for a shader it cannot find.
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
        public Texture(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Play prints "[audio] play CLIPNAME" (when it has a clip and is active and enabled).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            Console.WriteLine("[audio] play " + clip.name);
        }
    }

    public class Camera : Behaviour
    {
    }

    public class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }
}
