// Stand-in for the Unity engine: assets and components that only hold their state (textures, sprites, materials, renderers, audio, particles, text).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Texture : Object
    {
        [SerializeField] int m_Width = 64, m_Height = 64;
        public Texture() { }
        internal Texture(int width, int height) { m_Width = width; m_Height = height; }
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        [field: SerializeField] public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        [field: SerializeField] public TextureWrapMode wrapMode { get; set; }
        [field: SerializeField] public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D() { }
        public Texture2D(int width, int height) : base(width, height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }
        /// <summary>
        /// The format is always reported as RGBA32 in this stub, whatever format the constructor
        /// was given, unlike Unity, which reports the texture's actual format.
        /// </summary>
        public TextureFormat format { get { return TextureFormat.RGBA32; } }
        /// <summary>
        /// whiteTexture and blackTexture here each build a new 4x4 texture whose pixels read as
        /// Color.clear, unlike Unity, whose textures are white and black.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "white" }; } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4) { name = "black" }; } }
        Color[] Pixels { get { if (pixels == null || pixels.Length != width * height) pixels = Enumerable.Repeat(Color.clear, width * height).ToArray(); return pixels; } }
        /// <summary>
        /// Out-of-range coordinates are always clamped in this stub, whereas Unity clamps or
        /// repeats them according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors) { if (colors != null && colors.Length == width * height) pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; return true; }
        /// <summary>
        /// LoadImage here only reports whether the data is non-empty and leaves the size and pixels
        /// unchanged, unlike Unity, which decodes PNG or JPG data into the texture.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        /// <summary>
        /// Always an empty array in this stub, unlike Unity, which returns PNG-encoded bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 64, 64);
        [SerializeField] Vector2 m_Pivot = new Vector2(32, 32);
        [SerializeField] float m_PixelsPerUnit = 100f;
        public Texture2D texture { get { if (m_Texture == null) m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height) { name = name }; return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public Rect textureRect { get { return m_Rect; } }
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                var center = new Vector3((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static Shader Find(string name)
        {
            // Any name yields a shader in this stub, cached per name, unlike Unity, which returns
            // null when no shader has that name.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
        /// <summary>
        /// Fixed values here (always supported, queue 2000), unlike Unity, where both depend on the
        /// shader.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get { return 2000; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetVector("_MainTex_ST_Offset"); } set { SetVector("_MainTex_ST_Offset", value); } }
        public Vector2 mainTextureScale { get { return props.ContainsKey("_MainTex_ST_Scale") ? (Vector2)GetVector("_MainTex_ST_Scale") : Vector2.one; } set { SetVector("_MainTex_ST_Scale", value); } }
        T Get<T>(string name, T fallback) { return props.TryGetValue(name, out var v) && v is T t ? t : fallback; }
        /// <summary>
        /// Here a property exists if it was set or is _Color or _MainTex, unlike Unity, which asks
        /// the shader.
        /// </summary>
        public bool HasProperty(string name) { return props.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { props[name] = (float)value; }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public void SetVector(string name, Vector4 value) { props[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { SetVector(name + "_ST_Offset", value); }
        public void SetTextureScale(string name, Vector2 value) { SetVector(name + "_ST_Scale", value); }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
        public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.props) props[kv.Key] = kv.Value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateBounds() { if (vertices.Length == 0) { bounds = default(Bounds); return; } var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which computes vertex normals.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        bool instanced;
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public Bounds localBounds { get; set; }
        /// <summary>
        /// True here whenever the renderer is enabled and its object is active, unlike Unity, where
        /// it means some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; instanced = false; } }
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = m_Material == null ? new Material(Shader.Find("Standard")) { name = name + " (Instance)" } : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
        public Material[] sharedMaterials { get { return m_Material == null ? new Material[0] : new[] { m_Material }; } set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; } }
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }
        protected virtual Bounds LocalBounds { get { return localBounds; } }
        Bounds? boundsOverride;
        public void ResetBounds() { boundsOverride = null; }
        public Bounds bounds
        {
            set { boundsOverride = value; }
            get
            {
                if (boundsOverride.HasValue) return boundsOverride.Value;
                var lb = LocalBounds;
                var b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
                var e = lb.extents;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        protected override Bounds LocalBounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null && mf.sharedMesh.bounds.size != Vector3.zero ? mf.sharedMesh.bounds : localBounds;
            }
        }
    }
    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }
    public class LineRenderer : Renderer
    {
        [field: SerializeField] public int positionCount { get; set; }
        [field: SerializeField] public float startWidth { get; set; } = 1f;
        [field: SerializeField] public float endWidth { get; set; } = 1f;
        [field: SerializeField] public Color startColor { get; set; } = Color.white;
        [field: SerializeField] public Color endColor { get; set; } = Color.white;
        /// <summary>
        /// The position is ignored here, unlike Unity, which stores it for drawing.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
        [field: SerializeField] public bool flipY { get; set; }
        [field: SerializeField] public SpriteDrawMode drawMode { get; set; }
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
        protected override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : localBounds; } }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 16;
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioClip : Object
    {
        [SerializeField] float m_Length = 1f;
        public float length { get { return m_Length; } set { m_Length = value; } }
        /// <summary>
        /// frequency and channels are fixed at 44100 and 2 here, so Create ignores its channels
        /// argument and uses frequency only to compute length, unlike Unity.
        /// </summary>
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
        public int samples { get { return (int)(m_Length * frequency); } }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency }; }
    }

    public class AudioBehaviour : Behaviour { }

    public class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : AudioBehaviour
    {
        bool playing, paused;
        float startedAt, pausedAt;
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public int priority { get; set; } = 128;
        [field: SerializeField] public bool ignoreListenerPause { get; set; }
        public bool isPlaying
        {
            get
            {
                if (!playing || paused || clip == null) return false;
                // Playback here is timed in unscaled seconds and ignores pitch, unlike Unity,
                // where pitch changes the playing speed.
                if (!loop && Time.unscaledTime - startedAt >= clip.length) playing = false;
                return playing;
            }
        }
        public float time
        {
            get { if (!playing || clip == null || clip.length <= 0f) return 0f; float t = (paused ? pausedAt : Time.unscaledTime) - startedAt; return loop ? t % clip.length : Mathf.Min(t, clip.length); }
            set { startedAt = Time.unscaledTime - value; }
        }
        public void Play() { playing = true; paused = false; startedAt = Time.unscaledTime; }
        /// <summary>
        /// The delay is ignored here and in PlayScheduled, so playback starts at once, unlike
        /// Unity.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); startedAt += delay; }
        public void PlayScheduled(double time) { Play(); }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.unscaledTime - pausedAt; } }
        /// <summary>
        /// Both PlayOneShot overloads and PlayClipAtPoint do nothing in this stub, unlike Unity,
        /// which plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
        internal override void EngineEnable() { if (playOnAwake && clip != null && !playing) Play(); }
        internal override void EngineDisable() { playing = false; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        bool playing, paused;
        float startedAt;
        int count;
        [SerializeField] float m_Duration = 5f, m_StartDelay, m_SimulationSpeed = 1f;
        [SerializeField] bool m_Loop = true, m_PlayOnAwake = true;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public float startDelay { get { return ps.m_StartDelay; } set { ps.m_StartDelay = value; } }
            public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        }
        bool emissionEnabled = true;
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float time { get { return playing ? Time.time - startedAt : 0f; } set { startedAt = Time.time - value; } }
        public bool isPlaying { get { if (playing && !paused && !m_Loop && Time.time - startedAt >= m_Duration + m_StartDelay) playing = false; return playing && !paused; } }
        public bool isStopped { get { return !isPlaying && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isEmitting { get { return isPlaying; } }
        /// <summary>
        /// While playing, the count reported here is at least 1 even if nothing was emitted, and
        /// Emit only adds to a counter, unlike Unity, which reports live particles.
        /// </summary>
        public int particleCount { get { return isPlaying ? Math.Max(count, 1) : count; } }
        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) { p.playing = true; p.paused = false; p.startedAt = Time.time; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Family(withChildren)) { p.playing = false; p.paused = false; } }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { Stop(withChildren); if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) Clear(withChildren); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) if (p.playing) p.paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) p.count = 0; }
        public void Emit(int n) { count += n; }
        public void Simulate(float t) { }
        public bool IsAlive() { return isPlaying || count > 0; }
        public bool IsAlive(bool withChildren) { return Family(withChildren).Any(p => p.IsAlive()); }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class Light : Behaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public float intensity { get; set; } = 1f;
        [field: SerializeField] public float range { get; set; } = 10f;
    }
}
