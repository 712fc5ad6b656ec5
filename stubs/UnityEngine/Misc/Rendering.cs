// Stand-in for Unity's rendering assets and components (Material, Shader, Texture, Sprite, Font, Renderer family, ParticleSystem): they hold the state scripts set; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

        internal Shader() { }

        // Every shader exists here: one instance per name, so lookups of the same name compare equal.
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>
        /// IDs here are 1, 2, 3 and so on, in the order names are first asked for; Unity also keeps
        /// one ID per name for the run, but with numbers of its own.
        /// </summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_PropertyIds.TryGetValue(name, out id))
                s_PropertyIds[name] = id = s_PropertyIds.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        internal Renderer m_Owner;

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            foreach (KeyValuePair<int, object> p in source.m_Properties)
                m_Properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Properties[nameID] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        public void SetVector(int nameID, Vector4 value) { m_Properties[nameID] = value; }

        T Get<T>(int nameID)
        {
            object value;
            return m_Properties.TryGetValue(nameID, out value) && value is T ? (T)value : default(T);
        }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        /// <summary>
        /// Depth and format are dropped and no buffer is made; only the width and height are kept,
        /// which is what Camera reads to size a target texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// Always true, with nothing allocated; in Unity this creates the texture on the GPU and
        /// reports whether that worked.
        /// </summary>
        public bool Create() { return true; }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public struct CharacterInfo
    {
        public int advance { get; set; }
    }

    // No glyph data here: every character of every font is a fixed-width glyph.
    public sealed class Font : Object
    {
        const int k_Ascent = 32;
        const int k_Advance = 16;

        public Font() { }

        public int ascent { get { return k_Ascent; } }

        /// <summary>
        /// Every character succeeds with a 16-pixel advance; Unity returns false for a character
        /// not yet placed in the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            info = new CharacterInfo { advance = k_Advance };
            return true;
        }
    }

    public sealed class MeshFilter : Component { }

    // Renderers have no mesh data: bounds are those of a unit cube under the transform.
    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;

        public bool enabled { get; set; } = true;

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

        // As in Unity, the first use makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null || m_SharedMaterial.m_Owner != this)
                    material = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find("Standard"));
                return m_SharedMaterial;
            }
            set
            {
                m_SharedMaterial = value;
                if (value != null)
                    value.m_Owner = this;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public sealed class TrailRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    // No particles are simulated: a system counts as playing for `duration` seconds after Play, or
    // until Stop. Unity's default play-on-awake is taken as starting when the system is first asked.
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxGradient m_ColorOverLifetime = Color.white;
        bool m_Playing = true;
        float m_PlayTime = -1f;

        public bool isPlaying
        {
            get
            {
                if (m_Playing && m_PlayTime < 0f)
                    m_PlayTime = Time.time;
                return m_Playing && (m_Loop || Time.time - m_PlayTime < m_Duration);
            }
        }

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public void Play()
        {
            m_Playing = true;
            m_PlayTime = Time.time;
        }

        public void Stop() { m_Playing = false; }

        /// <summary>
        /// Unity counts particles that are still alive, and these can outlast Stop; with none
        /// simulated here, a system counts as alive only while isPlaying holds, for itself or, with
        /// withChildren, for any active child system.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            if (isPlaying)
                return true;
            if (withChildren && gameObject != null)
                foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>(false))
                    if (child != this && child.isPlaying)
                        return true;
            return false;
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color m_Color;
            [SerializeField] Gradient m_Gradient;

            public MinMaxGradient(Color color) { m_Color = color; m_Gradient = null; }
            public MinMaxGradient(Gradient gradient) { m_Color = Color.white; m_Gradient = gradient; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public MinMaxGradient color { get { return m_System.m_ColorOverLifetime; } set { m_System.m_ColorOverLifetime = value; } }
        }
    }
}
