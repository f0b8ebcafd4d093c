// Stand-in for the Unity engine: inert rendering placeholders that hold their state — Renderer, MeshRenderer,
// TrailRenderer, MeshFilter, Mesh, CombineInstance, Material, Shader, Texture, Texture2D,
// RenderTexture, FilterMode, PrimitiveType, Font, LightmapData and LightmapSettings. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear,
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad,
	}

	/// <summary>A shader named by its path; Find hands out one per name (no shader code exists here).</summary>
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		public static Shader Find(string pName)
		{
			Shader shader;
			if (!shaders.TryGetValue(pName, out shader)) {
				shader = new Shader();
				shader.name = pName;
				shaders[pName] = shader;
			}
			return shader;
		}
	}

	/// <summary>A material: shader, colour, textures and named properties, held as set.</summary>
	public class Material : Object
	{
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
		public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);

		/// <summary>A blank material (Resources placeholders).</summary>
		private Material()
		{
		}

		public Material(Shader pShader)
		{
			shader = pShader;
			name = pShader != null ? pShader.name : string.Empty;
		}

		/// <summary>A copy of another material's state.</summary>
		public Material(Material pSource)
		{
			shader = pSource.shader;
			name = pSource.name;
			renderQueue = pSource.renderQueue;
			mainTextureOffset = pSource.mainTextureOffset;
			mainTextureScale = pSource.mainTextureScale;
			foreach (KeyValuePair<string, Color> pair in pSource.colors) colors[pair.Key] = pair.Value;
			foreach (KeyValuePair<string, float> pair in pSource.floats) floats[pair.Key] = pair.Value;
			foreach (KeyValuePair<string, Texture> pair in pSource.textures) textures[pair.Key] = pair.Value;
		}

		/// <summary>A material from shader source text; the shader is named by the text's first quoted name.</summary>
		public Material(string pShaderSource)
		{
			string shaderName = pShaderSource;
			int start = pShaderSource.IndexOf('"');
			int end = start >= 0 ? pShaderSource.IndexOf('"', start + 1) : -1;
			if (end > start) {
				shaderName = pShaderSource.Substring(start + 1, end - start - 1);
			}
			shader = Shader.Find(shaderName);
			name = shaderName;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string pName)
		{
			return colors.ContainsKey(pName) || floats.ContainsKey(pName) || textures.ContainsKey(pName);
		}

		public void SetColor(string pName, Color pValue) { colors[pName] = pValue; }
		public Color GetColor(string pName) { Color value; return colors.TryGetValue(pName, out value) ? value : Color.white; }
		public void SetFloat(string pName, float pValue) { floats[pName] = pValue; }
		public float GetFloat(string pName) { float value; return floats.TryGetValue(pName, out value) ? value : 0f; }
		public void SetTexture(string pName, Texture pValue) { textures[pName] = pValue; }
		public Texture GetTexture(string pName) { Texture value; return textures.TryGetValue(pName, out value) ? value : null; }

		/// <summary>Nothing is drawn; the pass always "succeeds".</summary>
		public bool SetPass(int pPass) { return true; }
	}

	/// <summary>An image of a given size.</summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	/// <summary>A texture whose pixels are kept (SetPixel/GetPixel); drawing functions only touch that store.</summary>
	public class Texture2D : Texture
	{
		private Color[] pixels;

		/// <summary>A blank 0x0 texture (Resources placeholders).</summary>
		private Texture2D() : this(0, 0)
		{
		}

		public Texture2D(int pWidth, int pHeight)
		{
			width = pWidth;
			height = pHeight;
			pixels = new Color[Math.Max(0, pWidth * pHeight)];
		}

		public void SetPixel(int pX, int pY, Color pColor)
		{
			if (pX >= 0 && pY >= 0 && pX < width && pY < height) {
				pixels[pY * width + pX] = pColor;
			}
		}

		public Color GetPixel(int pX, int pY)
		{
			pX = Math.Min(Math.Max(pX, 0), width - 1);
			pY = Math.Min(Math.Max(pY, 0), height - 1);
			return pixels[pY * width + pX];
		}

		public void SetPixels32(Color32[] pColors)
		{
			for (int i = 0; i < pixels.Length && i < pColors.Length; i++) {
				pixels[i] = pColors[i];
			}
		}

		/// <summary>Reading back the screen gives the blank (clear) pixels: nothing is drawn.</summary>
		public void ReadPixels(Rect pSource, int pDestX, int pDestY)
		{
			for (int y = 0; y < (int)pSource.height; y++) {
				for (int x = 0; x < (int)pSource.width; x++) {
					SetPixel(pDestX + x, pDestY + y, new Color(0f, 0f, 0f, 0f));
				}
			}
		}

		public void Apply() { }

		public void Resize(int pWidth, int pHeight)
		{
			width = pWidth;
			height = pHeight;
			pixels = new Color[Math.Max(0, pWidth * pHeight)];
		}
	}

	/// <summary>A texture cameras could draw into.</summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public bool useMipMap { get; set; }
		public bool IsCreated() { return created; }

		private bool created;

		public RenderTexture(int pWidth, int pHeight, int pDepth)
		{
			width = pWidth;
			height = pHeight;
			depth = pDepth;
		}

		public bool Create() { created = true; return true; }
		public void Release() { created = false; }
	}

	public class Font : Object
	{
	}

	/// <summary>Vertices, triangles and UVs as set; bounds and normals computed from them.</summary>
	public class Mesh : Object
	{
		private Vector3[] vertexArray = new Vector3[0];

		public Vector3[] vertices { get { return vertexArray; } set { vertexArray = value ?? new Vector3[0]; } }
		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public int subMeshCount { get; set; } = 1;
		public Bounds bounds { get; set; }
		public int vertexCount { get { return vertexArray.Length; } }

		public void Clear()
		{
			vertexArray = new Vector3[0];
			triangles = new int[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
		}

		public void RecalculateBounds()
		{
			if (vertexArray.Length == 0) {
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = vertexArray[0];
			Vector3 max = vertexArray[0];
			foreach (Vector3 v in vertexArray) {
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// <summary>Each vertex normal is the normalised sum of its triangles' face normals.</summary>
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[vertexArray.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				Vector3 face = Vector3.Cross(vertexArray[tris[i + 1]] - vertexArray[tris[i]], vertexArray[tris[i + 2]] - vertexArray[tris[i]]);
				sums[tris[i]] = sums[tris[i]] + face;
				sums[tris[i + 1]] = sums[tris[i + 1]] + face;
				sums[tris[i + 2]] = sums[tris[i + 2]] + face;
			}
			for (int i = 0; i < sums.Length; i++) {
				sums[i] = sums[i].normalized;
			}
			normals = sums;
		}

		public void CombineMeshes(CombineInstance[] pCombine) { CombineMeshes(pCombine, true, true); }
		public void CombineMeshes(CombineInstance[] pCombine, bool pMergeSubMeshes) { CombineMeshes(pCombine, pMergeSubMeshes, true); }

		/// <summary>Joins the meshes' vertices (moved by each instance's matrix when asked) and triangles into this one.</summary>
		public void CombineMeshes(CombineInstance[] pCombine, bool pMergeSubMeshes, bool pUseMatrices)
		{
			List<Vector3> allVertices = new List<Vector3>();
			List<Vector2> allUv = new List<Vector2>();
			List<int> allTriangles = new List<int>();
			foreach (CombineInstance instance in pCombine) {
				if (instance.mesh == null) {
					continue;
				}
				int offset = allVertices.Count;
				Vector3[] source = instance.mesh.vertices;
				foreach (Vector3 v in source) {
					allVertices.Add(pUseMatrices ? instance.transform.MultiplyPoint3x4(v) : v);
				}
				Vector2[] sourceUv = instance.mesh.uv;
				for (int i = 0; i < source.Length; i++) {
					allUv.Add(i < sourceUv.Length ? sourceUv[i] : Vector2.zero);
				}
				foreach (int index in instance.mesh.triangles) {
					allTriangles.Add(index + offset);
				}
			}
			Clear();
			vertexArray = allVertices.ToArray();
			uv = allUv.ToArray();
			triangles = allTriangles.ToArray();
			subMeshCount = pMergeSubMeshes ? 1 : Math.Max(1, pCombine.Length);
			RecalculateBounds();
		}
	}

	/// <summary>One mesh and its placement for Mesh.CombineMeshes.</summary>
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	/// <summary>Holds the mesh a renderer would draw. mesh hands out this filter's own copy, as in Unity.</summary>
	public class MeshFilter : Component
	{
		private Mesh ownMesh;

		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get {
				if (ownMesh == null || ownMesh != sharedMesh) {
					Mesh copy = new Mesh();
					if (sharedMesh != null) {
						copy.name = sharedMesh.name + " Instance";
						copy.vertices = (Vector3[])sharedMesh.vertices.Clone();
						copy.triangles = (int[])sharedMesh.triangles.Clone();
						copy.normals = (Vector3[])sharedMesh.normals.Clone();
						copy.tangents = (Vector4[])sharedMesh.tangents.Clone();
						copy.uv = (Vector2[])sharedMesh.uv.Clone();
						copy.uv2 = (Vector2[])sharedMesh.uv2.Clone();
						copy.subMeshCount = sharedMesh.subMeshCount;
						copy.bounds = sharedMesh.bounds;
					}
					ownMesh = copy;
					sharedMesh = copy;
				}
				return ownMesh;
			}
			set {
				ownMesh = value;
				sharedMesh = value;
			}
		}
	}

	/// <summary>A renderer: enabled flag, materials and lightmap slot. material hands out this renderer's own copy.</summary>
	public class Renderer : Component
	{
		private Material ownMaterial;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		public Material material
		{
			get {
				if (sharedMaterial == null) {
					return null;
				}
				if (ownMaterial == null || ownMaterial != sharedMaterial) {
					ownMaterial = new Material(sharedMaterial);
					ownMaterial.name = sharedMaterial.name + " (Instance)";
					sharedMaterial = ownMaterial;
				}
				return ownMaterial;
			}
			// A set material stays shared (another renderer may hold it); the next read hands out this renderer's own copy.
			set {
				sharedMaterial = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return sharedMaterial != null ? new[] { sharedMaterial } : new Material[0]; }
			set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
		}

		public Material[] materials
		{
			get { return material != null ? new[] { material } : new Material[0]; }
			set { material = value != null && value.Length > 0 ? value[0] : null; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	/// <summary>One baked lightmap.</summary>
	public class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}
}
