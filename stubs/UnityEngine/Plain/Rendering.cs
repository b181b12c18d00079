// Stand-in for the UnityEngine engine: cameras, renderers, materials, lights, particles and the
// other drawing types. Nothing is drawn; values are kept, camera projections are computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public Color backgroundColor;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public bool allowDynamicResolution;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        /// <summary>
        /// Always null, since nothing renders here; Unity sets it only while a camera is rendering.
        /// </summary>
        public static Camera current => null;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 d = p - t.position;
            float z = Vector3.Dot(d, t.forward);
            float s = z * TanHalf;
            if (s == 0f) s = 1e-6f;
            return new Vector3((Vector3.Dot(d, t.right) / (s * aspect) + 1f) * 0.5f, (Vector3.Dot(d, t.up) / s + 1f) * 0.5f, z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Transform t = transform;
            float s = v.z * TanHalf;
            return t.position + t.forward * v.z + t.right * ((v.x * 2f - 1f) * s * aspect) + t.up * ((v.y * 2f - 1f) * s);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            ViewportToWorldPoint(new Vector3(p.x / Mathf.Max(1, pixelWidth), p.y / Mathf.Max(1, pixelHeight), p.z));

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(o, (o - transform.position).normalized);
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
        int instancedBy; // the instance id of the renderer whose copies m_Materials holds (a clone makes its own)
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// True whenever the renderer is enabled and its object active; Unity's isVisible is true
        /// only while some camera actually sees the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        // Like the engine, materials/material hand out this renderer's own copies on first use.
        public Material[] materials
        {
            get
            {
                if (instancedBy != GetInstanceID())
                {
                    instancedBy = GetInstanceID();
                    var a = new Material[m_Materials.Length];
                    for (int i = 0; i < a.Length; i++)
                        a[i] = m_Materials[i] != null ? new Material(m_Materials[i]) : null;
                    m_Materials = a;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); instancedBy = GetInstanceID(); }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set { materials = Replace0(value); }
        }
        Material[] Replace0(Material m)
        {
            var a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
            a[0] = m;
            return a;
        }

        // World bounds: the local box of the mesh (a unit cube when there is none) through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox();
                return Physics.WorldBox(transform, local.center, local.size);
            }
        }
        internal virtual Bounds LocalBox()
        {
            var f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
        public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
        internal override Bounds LocalBox() => localBounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        /// <summary>
        /// Stays the unit box until set; Unity recalculates the bounds from the vertices when
        /// triangles are assigned.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public int vertexCount => vertices.Length;
        public int subMeshCount => subMeshes.Count;
        /// <summary>
        /// No mesh has blend shapes here: the count is always 0 and the blend-shape getters below
        /// return fixed values for any index, where Unity reads them from the mesh.
        /// </summary>
        public int blendShapeCount => 0;
        public int[] triangles
        {
            get { var l = new List<int>(); foreach (var s in subMeshes) l.AddRange(s); return l.ToArray(); }
            set { subMeshes = new List<int[]> { (int[])value.Clone() }; }
        }
        public void SetTriangles(int[] t, int submesh)
        {
            while (subMeshes.Count <= submesh) subMeshes.Add(new int[0]);
            subMeshes[submesh] = t == null ? new int[0] : (int[])t.Clone();
        }
        public uint GetIndexCount(int submesh) => (uint)subMeshes[submesh].Length;
        public string GetBlendShapeName(int i) => null;
        public int GetBlendShapeFrameCount(int i) => 0;
        public float GetBlendShapeFrameWeight(int i, int frame) => 0f;
        public void GetBlendShapeFrameVertices(int i, int frame, Vector3[] v, Vector3[] n, Vector3[] t) { }
        /// <summary>
        /// Does nothing; Unity reorders the mesh's vertex and index data for rendering.
        /// </summary>
        public void Optimize() { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader, made on first request and reused after; Unity returns null
            // for a shader it cannot find.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        Dictionary<string, object> props = new Dictionary<string, object> { ["_Color"] = Color.white };
        HashSet<string> keywords = new HashSet<string>();

        public Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            props = new Dictionary<string, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
        }

        T Get<T>(string n) => props.TryGetValue(n, out var v) && v is T t ? t : default;
        public bool HasProperty(string n) => props.ContainsKey(n);
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => Get<Color>(n);
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => Get<float>(n);
        public void SetInt(string n, int i) => SetFloat(n, i);
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n);
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        /// <summary>
        /// The depth argument is dropped; Unity uses it for the texture's depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
        public void Release() { }
    }

    public enum LightShadows { None, Hard, Soft }
    public enum ShadowQuality { Disable, HardOnly, All }

    public class Light : Behaviour
    {
        public float intensity = 1f, range = 10f;
        public Color color = Color.white;
        public LightShadows shadows;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray, ambientSkyColor = Color.gray;
        public static float fogStartDistance = 0f, fogEndDistance = 300f;
    }

    public static class QualitySettings
    {
        public static int globalTextureMipmapLimit, vSyncCount = 1, level;
        public static float shadowDistance = 150f;
        public static ShadowQuality shadows = ShadowQuality.All;
        /// <summary>
        /// Only the index is stored; Unity also applies that level's settings, such as
        /// shadowDistance and vSyncCount.
        /// </summary>
        public static void SetQualityLevel(int index) => level = index;
    }

    public class Terrain : Behaviour
    {
        public float detailObjectDistance = 80f;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float c) { constant = c; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem p) { ps = p; }
            public float duration { get => ps.duration; set => ps.duration = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem p) { ps = p; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => ps.rateOverDistance; set => ps.rateOverDistance = value; }
        }

        float duration = 5f;
        bool emissionEnabled = true;
        MinMaxCurve rateOverTime = 10f, rateOverDistance;
        bool playing = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        /// <summary>
        /// Does nothing, as no particles exist here; Unity's Clear removes all live particles.
        /// </summary>
        public void Clear() { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawSphere(Vector3 c, float r) { }
        public static void DrawWireSphere(Vector3 c, float r) { }
        public static void DrawCube(Vector3 c, Vector3 s) { }
        public static void DrawWireCube(Vector3 c, Vector3 s) { }
        public static void DrawIcon(Vector3 c, string name, bool scale) { }
    }

    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool depth, bool color, Color background) { }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
        public static void DrawTexture(Rect r, Texture t) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10 }
    public enum CompareFunction { Disabled = 0, NotEqual = 6 }
}
