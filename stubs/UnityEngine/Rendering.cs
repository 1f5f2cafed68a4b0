// Stand-in for Unity's rendering types (not the engine): Camera, Renderer, Material, Shader, textures, meshes, lights,
// RenderSettings, Gizmos, fonts, ParticleSystem. Inert data holders: they keep what is set on them; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
	public enum FogMode { Linear = 1, ExponentialSquared = 3 }
	public enum LightType { Spot, Directional, Point }
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 }
	public enum RenderTextureReadWrite { Default }
	public enum TextAlignment { Left, Center }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0f);
		public RenderTexture targetTexture;

		// Enabled cameras of active objects; "main" is the first one tagged MainCamera; none renders now, so no current.
		public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
		public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");
		public static Camera current => null;

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		// World to camera space, camera looking down -z (OpenGL convention, as Unity).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Quaternion inv = Quaternion.Inverse(transform.rotation);
				Matrix4x4 m = Matrix4x4.TRS(inv * -transform.position, inv, Vector3.one);
				m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
				return m;
			}
		}

		/// <summary>
		/// Renders nothing, whereas Unity's Render draws the camera's view into its target.
		/// </summary>
		public void Render() { }
		/// <summary>
		/// Always false, the result Unity gives when rendering the cubemap fails; no faces are
		/// drawn.
		/// </summary>
		public bool RenderToCubemap(RenderTexture rt) => false;
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		bool instanced;
		MaterialPropertyBlock block;
		Dictionary<int, MaterialPropertyBlock> materialBlocks = new Dictionary<int, MaterialPropertyBlock>();
		public bool enabled = true, receiveShadows = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

		// Arrays are replaced, never changed in place (a cloned renderer may share them).
		public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = (Material[])value.Clone(); instanced = false; } }
		public Material sharedMaterial
		{
			get => mats.Length > 0 ? mats[0] : null;
			set { Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; m[0] = value; mats = m; instanced = false; }
		}
		// As Unity: the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null) { Material copy = new Material(sharedMaterial); copy.name = sharedMaterial.name + " (Instance)"; sharedMaterial = copy; instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock b) { block = new MaterialPropertyBlock(); block.colors = new Dictionary<string, Color>(b.colors); }
		public void SetPropertyBlock(MaterialPropertyBlock b, int materialIndex) { materialBlocks[materialIndex] = new MaterialPropertyBlock { colors = new Dictionary<string, Color>(b.colors) }; }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		float startWidth = 1f, endWidth = 1f;
		Color startColor = Color.white, endColor = Color.white;
		Vector3[] positions = new Vector3[0];
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 p) { positions[index] = p; }
		public void SetPositions(Vector3[] p) { positions = (Vector3[])p.Clone(); }
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool own;
		public Mesh sharedMesh { get => shared; set { shared = value; own = false; } }
		// As Unity: reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get { if (!own && shared != null) { shared = shared.Copy(); own = true; } return shared; }
			set { shared = value; own = true; }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		/// <summary>
		/// The copy shares the source's arrays, so an element changed in place shows in both
		/// meshes; Unity's mesh arrays are copied on each read and assignment.
		/// </summary>
		internal Mesh Copy() => new Mesh { name = name, vertices = vertices, normals = normals, uv = uv, colors = colors, triangles = triangles };
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly List<string> ids = new List<string>();
		/// <summary>
		/// Any name yields a shader here, kept per name, whereas Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s)) { s = new Shader(); s.name = name; found[name] = s; }
			return s;
		}
		public static int PropertyToID(string name)
		{
			int i = ids.IndexOf(name);
			if (i < 0) { ids.Add(name); i = ids.Count - 1; }
			return i;
		}
	}

	public class Material : Object
	{
		// Property values by Shader.PropertyToID; a property exists once it has been set (or copied from another material).
		readonly Dictionary<int, object> props = new Dictionary<int, object>();
		public Shader shader;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			props = new Dictionary<int, object>(source.props);
		}
		// Shader source text: the shader is named by its first quoted word.
		public Material(string contents) : this(Shader.Find(contents.Split('"').ElementAtOrDefault(1) ?? "")) { }

		T Get<T>(int id) => props.TryGetValue(id, out object v) && v is T t ? t : default;
		/// <summary>
		/// Unity answers from the properties the shader declares rather than from those set on the
		/// material.
		/// </summary>
		public bool HasProperty(string name) => props.ContainsKey(Shader.PropertyToID(name));
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string name, Color c) { props[Shader.PropertyToID(name)] = c; }
		public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
		public void SetFloat(string name, float f) { SetFloat(Shader.PropertyToID(name), f); }
		public void SetFloat(int id, float f) { props[id] = f; }
		public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
		public void SetVector(string name, Vector4 v) { SetVector(Shader.PropertyToID(name), v); }
		public void SetVector(int id, Vector4 v) { props[id] = v; }
		public void SetTexture(string name, Texture t) { props[Shader.PropertyToID(name)] = t; }
		public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
		// Kept where Unity keeps it: the texture's _ST vector (scale x, y, offset x, y).
		public void SetTextureOffset(string name, Vector2 offset)
		{
			int id = Shader.PropertyToID(name + "_ST");
			Vector4 st = props.ContainsKey(id) ? Get<Vector4>(id) : new Vector4(1f, 1f, 0f, 0f);
			props[id] = new Vector4(st.x, st.y, offset.x, offset.y);
		}
	}

	public class MaterialPropertyBlock
	{
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string name, Color c) { colors[name] = c; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height; this.format = format;
			pixels = new Color[width * height];
		}
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		// Nothing is rendered, so there is nothing to read back; the pixels stay as they are.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		/// <summary>
		/// Uploads nothing, whereas Unity copies the pixel changes to the GPU here.
		/// </summary>
		public void Apply() { }
		// Not encoded: the PNG signature only.
		public byte[] EncodeToPNG() => new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
	}

	public class Cubemap : Texture { }

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTextureFormat format;
		public bool isPowerOfTwo, isCubemap;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		/// <summary>
		/// Each call makes a new texture and ignores the read/write mode and antialiasing, whereas
		/// Unity hands out pooled textures that ReleaseTemporary returns to its pool.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing) =>
			new RenderTexture(width, height, depth) { format = format };
		public static void ReleaseTemporary(RenderTexture rt) { }
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public int cullingMask = -1;
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogDensity = 0.01f, fogStartDistance = 0f, fogEndDistance = 300f, haloStrength = 0.5f, flareStrength = 1f;
	}

	// Editor drawing aid: draws nothing.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public class Font : Object
	{
		public string[] fontNames = new string[0];
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public TextAlignment alignment;
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Nothing reads this here, so the system does not start playing on Awake as Unity's does.
		/// </summary>
		public bool playOnAwake = true;
		bool playing, emissionEnabled = true;
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public EmissionModule emission => new EmissionModule { ps = this };

		// As Unity: a handle on the system's emission settings.
		public struct EmissionModule
		{
			internal ParticleSystem ps;
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
		}
	}
}
