// Stand-in for UnityEngine's rendering data: Renderer, MeshRenderer, MeshFilter, Mesh, Material, Shader,
// Texture, Texture2D, TextMesh and Gizmos. Nothing is drawn; renderers keep their state and world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Reading Renderer.material or MeshFilter.mesh makes a copy that replaces the shared
    /// reference, so later reads return that same copy. Renderer.bounds, which Collider.bounds
    /// uses, turns the local box of a TextMesh, mesh or quad into a world box spanning all eight
    /// transformed corners.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT1 = 10
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // The copy of sharedMaterial this renderer made for itself (a clone makes its own).
        [NonSerialized]
        Material m_Instance;

        public Material material
        {
            get
            {
                if (m_Instance == null || sharedMaterial != m_Instance)
                {
                    // A renderer without a material draws with the default one.
                    m_Instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Diffuse"));
                    m_Instance.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    sharedMaterial = m_Instance;
                }
                return m_Instance;
            }
            set
            {
                sharedMaterial = value;
                m_Instance = null;
            }
        }

        public Material[] materials
        {
            get { return new Material[] { material }; }
        }

        // World box: the text's box for a TextMesh, else the MeshFilter's mesh (a unit quad when there is none).
        public Bounds bounds
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = text != null ? text.LocalBounds()
                             : filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds
                             : Mesh.QuadBounds;
                return ToWorld(transform, local);
            }
        }

        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            }
            return world;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        [NonSerialized]
        Mesh m_Instance;

        public Mesh mesh
        {
            get
            {
                if (m_Instance == null || sharedMesh != m_Instance)
                {
                    // The copy carries only the name and bounds of the shared mesh, since this
                    // Mesh holds nothing else.
                    m_Instance = new Mesh();
                    if (sharedMesh != null)
                    {
                        m_Instance.name = sharedMesh.name + " Instance";
                        m_Instance.bounds = sharedMesh.bounds;
                    }
                    sharedMesh = m_Instance;
                }
                return m_Instance;
            }
            set
            {
                sharedMesh = value;
                m_Instance = null;
            }
        }
    }

    public class Mesh : Object
    {
        // The blank placeholder art: a unit quad in X/Y.
        internal static Bounds QuadBounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); }
        }

        public Bounds bounds { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            // Any name gives a shader, created on first use and cached, whereas Unity's
            // Shader.Find returns null for a name it does not know.
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders.Add(name, shader);
            }
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            return m_Textures.TryGetValue(propertyName, out texture) ? texture : null;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 offset;
            return m_Offsets.TryGetValue(propertyName, out offset) ? offset : Vector2.zero;
        }

        public Vector2 GetTextureScale(string propertyName)
        {
            Vector2 scale;
            return m_Scales.TryGetValue(propertyName, out scale) ? scale : Vector2.one;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return m_Floats.TryGetValue(propertyName, out value) ? value : 0f;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format;

        // The encoded image last loaded (kept as given; pixels are not decoded).
        internal byte[] EncodedImage;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        // Keeps the bytes; a PNG gives the texture its size.
        public bool LoadImage(byte[] data)
        {
            EncodedImage = data;
            // Only PNG data sets the size and returns true: JPEG data returns false and leaves the
            // size as it was, whereas Unity decodes JPEG too.
            bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            if (png)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                format = TextureFormat.ARGB32;
            }
            return png;
        }

        // Textures here are blank placeholder art: every texel is opaque white.
        public Color GetPixelBilinear(float u, float v)
        {
            return Color.white;
        }
    }

    // Text drawn in the world. Its box (for clicks) follows the text: about half a character size wide per
    // character and one character size high per line, times fontSize / 10 when a font size is set.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public float characterSize = 1f;
        public int fontSize;
        public TextAnchor anchor = TextAnchor.UpperLeft;

        internal Bounds LocalBounds()
        {
            string[] lines = (text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            float scale = characterSize * (fontSize > 0 ? fontSize / 10f : 1f);
            float w = 0.5f * scale * longest, h = scale * lines.Length;
            int column = (int)anchor % 3, row = (int)anchor / 3;
            Vector3 min = new Vector3(-w * column * 0.5f, -h + h * row * 0.5f, 0f);
            return new Bounds(min + new Vector3(w, h, 0f) * 0.5f, new Vector3(w, h, 0f));
        }
    }

    // Editor scene-view drawing; the player has no scene view, so nothing is shown.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
