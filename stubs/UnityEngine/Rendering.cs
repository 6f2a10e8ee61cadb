// Stand-in for UnityEngine's rendering, animation, particle and audio-asset classes: value holders only (nothing is drawn or played); Renderer.bounds is computed from the transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		bool _hasLocalBounds;
		Bounds _localBounds;

		public bool enabled { get; set; } = true;

		/// <summary>
		/// Unity's getter gives the renderer its own copy of the material on first access. This
		/// stub returns the shared instance with no copy, so edits reach every holder of it.
		/// </summary>
		public Material material
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				Material[] materials = _materials.Length == 0 ? new Material[1] : (Material[])_materials.Clone();
				materials[0] = value;
				_materials = materials;
			}
		}

		public Material[] materials
		{
			// Only the array is cloned here and the Material objects in it stay shared, whereas
			// Unity copies each material for the renderer.
			get { return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Bounds localBounds
		{
			get
			{
				if (_hasLocalBounds) return _localBounds;
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
				return new Bounds(Vector3.zero, Vector3.one);
			}
			set
			{
				_localBounds = value;
				_hasLocalBounds = true;
			}
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = localBounds;
				Transform t = transform;
				Vector3 scale = t.lossyScale;
				Quaternion rotation = t.rotation;
				Vector3 center = t.position + rotation * Vector3.Scale(scale, local.center);
				Vector3 e = Vector3.Scale(scale, local.extents);
				Vector3 ax = rotation * new Vector3(e.x, 0f, 0f);
				Vector3 ay = rotation * new Vector3(0f, e.y, 0f);
				Vector3 az = rotation * new Vector3(0f, 0f, e.z);
				Vector3 extents = new Vector3(
					Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
					Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
					Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(center, extents * 2f);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen { get; set; }
	}

	public class Shader : Object
	{
		Shader() { }

		/// <summary>
		/// Any name gives a new Shader here, even one that exists nowhere, while Unity returns null
		/// when no shader of that name is found.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		const string kMainTex = "_MainTex";

		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> _textureScales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> _textureOffsets = new Dictionary<string, Vector2>();
		readonly HashSet<string> _keywords = new HashSet<string>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			_floats = new Dictionary<string, float>(source._floats);
			_colors = new Dictionary<string, Color>(source._colors);
			_vectors = new Dictionary<string, Vector4>(source._vectors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_textureScales = new Dictionary<string, Vector2>(source._textureScales);
			_textureOffsets = new Dictionary<string, Vector2>(source._textureOffsets);
			_keywords = new HashSet<string>(source._keywords);
		}

		public Shader shader { get; set; }

		public Texture mainTexture
		{
			get { return GetTexture(kMainTex); }
			set { SetTexture(kMainTex, value); }
		}

		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { float value; return _floats.TryGetValue(name, out value) ? value : 0f; }

		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { Color value; return _colors.TryGetValue(name, out value) ? value : default(Color); }

		public void SetVector(string name, Vector4 value) { _vectors[name] = value; }
		public Vector4 GetVector(string name) { Vector4 value; return _vectors.TryGetValue(name, out value) ? value : default(Vector4); }

		public void SetTexture(string name, Texture value) { _textures[name] = value; }
		public Texture GetTexture(string name) { Texture value; return _textures.TryGetValue(name, out value) ? value : null; }

		public void SetTextureScale(string name, Vector2 value) { _textureScales[name] = value; }
		public Vector2 GetTextureScale(string name) { Vector2 value; return _textureScales.TryGetValue(name, out value) ? value : new Vector2(1f, 1f); }

		public void SetTextureOffset(string name, Vector2 value) { _textureOffsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 value; return _textureOffsets.TryGetValue(name, out value) ? value : default(Vector2); }

		/// <summary>
		/// True only for names set through this stub's setters, while Unity checks the properties
		/// the shader declares.
		/// </summary>
		public bool HasProperty(string name)
		{
			return _floats.ContainsKey(name) || _colors.ContainsKey(name) || _vectors.ContainsKey(name)
				|| _textures.ContainsKey(name) || _textureScales.ContainsKey(name) || _textureOffsets.ContainsKey(name);
		}

		public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum RenderTextureFormat { }

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTextureFormat format { get; set; }
	}

	public class MovieTexture : Texture
	{
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public float bounceIntensity { get; set; } = 1f;
		public Texture cookie { get; set; }
	}

	public class ReflectionProbe : Behaviour
	{
		static int sNextRenderId = 1;

		public int RenderProbe() { return sNextRenderId++; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly List<string> _triggersSet = new List<string>();

		public float speed { get; set; } = 1f;
		public bool isInitialized { get { return isActiveAndEnabled; } }

		public void SetBool(string name, bool value) { _bools[name] = value; }

		public void SetTrigger(string name) { _triggersSet.Add(name); }

		// Stand-in only: the triggers set so far, in order (Unity has no getter for triggers).
		public IList<string> triggersSet { get { return _triggersSet; } }

		// Stand-in only: the state last given to Play.
		public string currentStateName { get; private set; }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { currentStateName = stateName; }

		/// <summary>
		/// Empty, so no state is advanced, unlike Unity, which evaluates the animator by deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float duration { get { return 5f; } }
		public float startLifetime { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;

		internal static void ResetWorld() { volume = 1f; }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static Color ambientSkyColor { get; set; }

		internal static void ResetWorld()
		{
			skybox = null;
			ambientSkyColor = default(Color);
		}
	}

	public static class DynamicGI
	{
		public static void UpdateMaterials(Renderer renderer) { }
		public static void UpdateEnvironment() { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
		public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
	}

	public class TextAsset : Object
	{
		// As Unity 2020+ has: a test makes its asset from text.
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}
}
