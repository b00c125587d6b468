// Stand-in for the Unity engine: the built-in components and assets that the game's scripts touch, holding their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width; this.height = height; pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>
        /// Out-of-range coordinates always clamp to the edge here. Unity clamps or repeats them
        /// according to the texture's wrap mode, which defaults to repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader here, even a name that matches no shader. Unity's
        /// Shader.Find returns null for an unknown name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }
        /// <summary>
        /// Only the colour is copied, whereas Unity's version copies every shader property of the
        /// source material.
        /// </summary>
        public void CopyPropertiesFromMaterial(Material source) { color = source.color; }
    }

    public class PhysicMaterial : Object { }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0, 0, 0, 0); }
        public void Clear() { colors.Clear(); }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>
        /// Neighbouring keys are joined by straight lines. Unity evaluates each segment as a cubic
        /// Hermite curve shaped by the keys' tangents, which this Keyframe does not have.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        /// <summary>
        /// Triggers are only recorded, in call order. No state machine runs, so nothing consumes or
        /// resets them the way Unity's Animator does.
        /// </summary>
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class AudioClip : Object { public float length = 1f; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        float startedAt = -1, pausedAt;
        /// <summary>
        /// Playback time here follows the stub's Time.time, whereas Unity's audio playback is not
        /// tied to Time.timeScale.
        /// </summary>
        public bool isPlaying { get { return startedAt >= 0 && (loop || clip == null || Time.time - startedAt < clip.length); } }
        public float time
        {
            get { return startedAt >= 0 ? Time.time - startedAt : pausedAt; }
            set { if (startedAt >= 0) startedAt = Time.time - value; else pausedAt = value; }
        }
        public void Play() { startedAt = Time.time - (startedAt < 0 ? pausedAt : 0); pausedAt = 0; }
        public void Pause() { if (startedAt >= 0) { pausedAt = Time.time - startedAt; startedAt = -1; } }
        public void Stop() { startedAt = -1; pausedAt = 0; }
    }

    public class Mesh : Object
    {
        // Each array reads and writes as a copy, as the engine's do.
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector4[] tans = new Vector4[0];
        Vector2[] uv1 = new Vector2[0], uv2s = new Vector2[0];
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = (Vector4[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uv1.Clone(); } set { uv1 = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])uv2s.Clone(); } set { uv2s = (Vector2[])value.Clone(); } }
        readonly List<int[]> subMeshes = new List<int[]> { new int[0] };
        public int vertexCount { get { return verts.Length; } }
        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (value < subMeshes.Count) subMeshes.RemoveRange(value, subMeshes.Count - value); }
        }
        public int[] triangles { get { return subMeshes.SelectMany(s => s).ToArray(); } set { subMeshes.Clear(); subMeshes.Add((int[])value.Clone()); } }
        public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }
        public void SetTriangles(int[] tris, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); subMeshes[submesh] = (int[])tris.Clone(); }
        public Bounds bounds
        {
            get
            {
                if (verts.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                var b = new Bounds(verts[0], Vector3.zero);
                foreach (Vector3 v in verts) b.Encapsulate(v);
                return b;
            }
        }

        /// <summary>A box of the given size centred on the origin (eight corners, twelve triangles).</summary>
        public static Mesh Box(Vector3 size)
        {
            Vector3 h = size * 0.5f;
            var m = new Mesh { name = "Box" };
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++) corners[i] = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
            m.vertices = corners;
            m.normals = corners.Select(v => v.normalized).ToArray();
            m.tangents = Enumerable.Repeat(new Vector4(1, 0, 0, -1), 8).ToArray();
            m.uv = new Vector2[8];
            m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            return m;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself. Unity's MeshFilter.mesh instead gives the filter its own
        /// copy of the shared mesh on first read.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        MaterialPropertyBlock block;
        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
        }
        // Reading material gives this renderer its own copy, as the engine does.
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared != null && shared.name.EndsWith(" (Instance)")) return shared;
                var instance = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material { name = "Default (Instance)" };
                sharedMaterial = instance;
                return instance;
            }
            set { sharedMaterial = value; }
        }
        public virtual Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return Physics.WorldBounds(transform, mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero));
            }
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (block != null) foreach (var pair in block.colors) dest.colors[pair.Key] = pair.Value;
        }
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = new MaterialPropertyBlock();
            foreach (var pair in properties.colors) block.colors[pair.Key] = pair.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public Mesh sharedMesh;
        public override Bounds bounds { get { return Physics.WorldBounds(transform, sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero)); } }
    }

    public class LODGroup : Component { }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float range = 10f, intensity = 1f, shadowStrength = 1f;
        public LightShadows shadows;
        public Color color = Color.white;
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 150f;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Values live only in memory for the current run, and Save writes nothing. Unity's
        /// PlayerPrefs persist between runs.
        /// </summary>
        public static void Save() { }
    }
}
