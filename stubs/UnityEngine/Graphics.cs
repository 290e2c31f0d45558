// Stand-in for the Unity 4 engine: meshes, materials, shaders, renderers, lights and the global
// render state. Data is kept and computed (mesh bounds, renderer bounds, material properties);
// nothing is drawn: GL and Graphics calls do nothing.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Mesh setters check per-vertex arrays and triangle indices against the vertex count already
    /// stored, so vertices must be assigned before normals, uv, uv2 and triangles. A refused
    /// assignment only logs an error and keeps the old array. Material properties live in one
    /// dictionary keyed by name. Renderer.material and Renderer.bounds build on the renderer's
    /// shared material array and on the mesh of a MeshFilter on the same object.
    /// </summary>
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds;

        // As in Unity, the getters return copies.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { Assign(ref m_Normals, value, "normals"); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { Assign(ref m_Uv, value, "uv"); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { Assign(ref m_Uv2, value, "uv2"); } }

        /// <summary>Assigning triangles recalculates the bounds, as in Unity.</summary>
        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                    if (i < 0 || i >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                m_Triangles = (int[])t.Clone();
                RecalculateBounds();
            }
        }

        // A per-vertex array must be empty or as long as vertices; otherwise it is refused, as in Unity.
        void Assign<T>(ref T[] field, T[] value, string what)
        {
            if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            field = value == null ? new T[0] : (T[])value.Clone();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                lo = Vector3.Min(lo, v);
                hi = Vector3.Max(hi, v);
            }
            Bounds b = new Bounds();
            b.SetMinMax(lo, hi);
            bounds = b;
        }
    }

    /// <summary>
    /// The project's shaders are not part of the stand-in: a shader found by name is taken to
    /// declare every property asked for. A shader made from source declares its Properties block.
    /// </summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        HashSet<string> m_Declared;

        Shader(string name) { this.name = name; }

        /// <summary>Every name is known: the same Shader object per name.</summary>
        public static Shader Find(string name)
        {
            // In this stub a name that no project shader has still gives a Shader, the same object
            // each time, whereas Unity returns null for a shader it cannot find.
            if (string.IsNullOrEmpty(name)) return null;
            Shader s;
            if (!s_Found.TryGetValue(name, out s) || s == null) s_Found[name] = s = new Shader(name);
            return s;
        }

        internal static Shader FromSource(string source)
        {
            Match m = Regex.Match(source ?? "", "Shader\\s*\"([^\"]*)\"");
            Shader s = new Shader(m.Success ? m.Groups[1].Value : "");
            s.m_Declared = new HashSet<string>();
            Match p = Regex.Match(source ?? "", "Properties\\s*\\{((?:[^{}]|\\{[^{}]*\\})*)\\}");
            if (p.Success)
                foreach (Match d in Regex.Matches(p.Groups[1].Value, "(\\w+)\\s*\\(\\s*\""))
                    s.m_Declared.Add(d.Groups[1].Value);
            return s;
        }

        internal bool Declares(string property) { return m_Declared == null || m_Declared.Contains(property); }
    }

    public class Material : Object
    {
        Shader m_Shader;
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(string contents) { m_Shader = Shader.FromSource(contents); name = m_Shader.name; }
        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Props = new Dictionary<string, object>(source.m_Props);
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>True once the property is set, or when the shader declares it.</summary>
        public bool HasProperty(string propertyName)
        {
            return m_Props.ContainsKey(propertyName) || (m_Shader != null && m_Shader.Declares(propertyName));
        }

        T Get<T>(string n, T fallback)
        {
            object o;
            return m_Props.TryGetValue(n, out o) && o is T ? (T)o : fallback;
        }

        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        // Colours and vectors share one store, as in Unity.
        public void SetColor(string propertyName, Color value) { m_Props[propertyName] = (Vector4)value; }
        public Color GetColor(string propertyName) { return Get(propertyName, Vector4.zero); }
        public void SetVector(string propertyName, Vector4 value) { m_Props[propertyName] = value; }
        public void SetMatrix(string propertyName, Matrix4x4 value) { m_Props[propertyName] = value; }
        public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, Matrix4x4.identity); }
        public void SetTexture(string propertyName, Texture value) { m_Props[propertyName] = new TextureRef(value); }
        public Texture GetTexture(string propertyName) { return Get<TextureRef>(propertyName, null)?.Texture; }

        // Wraps texture values so a null texture is still a set property.
        sealed class TextureRef
        {
            public readonly Texture Texture;
            public TextureRef(Texture t) { Texture = t; }
        }

        /// <summary>Nothing is drawn; the pass counts as set up.</summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        Material m_Instance;

        public bool enabled = true;
        public bool castShadows = true;
        public bool receiveShadows = true;
        public int lightmapIndex = -1;
        public Vector4 lightmapTilingOffset = new Vector4(1f, 1f, 0f, 0f);

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>The renderer's own copy of the shared material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null || ReferenceEquals(shared, m_Instance)) return shared;
                m_Instance = new Material(shared) { name = shared.name + " (Instance)" };
                sharedMaterial = m_Instance;
                return m_Instance;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>World-space box around the mesh's bounds (its 8 corners through the transform).</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds lb = mf.sharedMesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = lb.center, e = lb.extents;
                Bounds wb = new Bounds(m.MultiplyPoint3x4(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    wb.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return wb;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public LightShadows shadows = LightShadows.None;
        public int cullingMask = -1;
    }

    public sealed class Skybox : Behaviour
    {
        public Material material;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar;
        public Texture2D lightmapNear;
    }

    public static class LightmapSettings
    {
        static LightmapData[] s_Lightmaps = new LightmapData[0];
        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])s_Lightmaps.Clone(); }
            set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }
    }

    /// <summary>Quality levels as in a new Unity 4 project; each level keeps its own vSyncCount.</summary>
    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static readonly int[] s_VSync = { 0, 0, 0, 1, 1, 1 };
        static int s_Level = 5;

        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// This stub ignores applyExpensiveChanges and only stores the clamped level. In Unity the
        /// flag decides whether costly settings such as anti-aliasing are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1); }
        public static int vSyncCount { get { return s_VSync[s_Level]; } set { s_VSync[s_Level] = Mathf.Clamp(value, 0, 2); } }
    }

    /// <summary>Immediate-mode drawing: nothing is drawn.</summary>
    public static class GL
    {
        public const int LINES = 1, TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void MultiTexCoord2(int unit, float x, float y) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Viewport(Rect pixelRect) { }
    }

    /// <summary>Drawing calls do nothing.</summary>
    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) { }
    }
}
