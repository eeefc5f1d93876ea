// Stand-in for the Unity engine (UnityEngine): Resources, read from src/Assets/Resources. A TextAsset comes from a
// file (.json, .txt, .bytes); a prefab from its view file (<path>.view, see View.cs); sprites, textures, materials,
// audio and animations are blank placeholders named after their path. Assets of these kinds stand here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Resolves resource paths under the assets' Resources folder. Load caches results by path and
	/// type, and Find tries a view-file prefab, then a text file, then a blank art placeholder
	/// chosen from the type or from words in the path. LoadAll walks a folder through Load.
	/// LoadAsync wraps its result in an AsyncOperation, which the player loop completes on a later
	/// frame.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		private static readonly string[] sTextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", "" };

		internal static string Root { get { return Path.Combine(Settings.AssetsPath, "Resources"); } }

		internal static string ScenesRoot { get { return Path.Combine(Settings.AssetsPath, "Scenes"); } }

		/// <summary>The view file of a scene: one of the build (src/Assets/Scenes/&lt;name&gt;.view), else one of an asset bundle
		/// that was loaded; null when there is none.</summary>
		internal static string SceneFile(string name)
		{
			string file = Path.Combine(ScenesRoot, name + ".view");
			return File.Exists(file) ? file : AssetBundle.SceneFile(name);
		}

		internal static bool SceneExists(string name) { return SceneFile(name) != null; }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, null); }

		public static Object Load(string path, Type type)
		{
			string key = path + "|" + (type == null ? "" : type.Name);
			lock (sCache)
			{
				Object cached;
				if (sCache.TryGetValue(key, out cached) && cached)
				{
					return cached;
				}
				Object loaded = Find(path, type);
				if (loaded != null)
				{
					sCache[key] = loaded;
				}
				return loaded;
			}
		}

		private static Object Find(string path, Type type)
		{
			string file = Path.Combine(Root, path);
			if ((type == null || type == typeof(GameObject) || type == typeof(Object)) && File.Exists(file + ".view"))
			{
				return View.LoadPrefab(file + ".view", Path.GetFileName(path));
			}
			if (type == null || type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in sTextExtensions)
				{
					if (File.Exists(file + ext) && !Directory.Exists(file + ext))
					{
						return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
					}
				}
			}
			Type placeholder = type ?? GuessArtType(path);
			if (placeholder == null || placeholder == typeof(GameObject) || placeholder == typeof(TextAsset) || placeholder == typeof(Object)
				|| typeof(Component).IsAssignableFrom(placeholder))
			{
				return null;
			}
			Object art = (Object)Activator.CreateInstance(placeholder, true);
			art.name = Path.GetFileName(path);
			return art;
		}

		/// <summary>The kind of art an untyped load of a path stands for, from its folder's name.</summary>
		private static Type GuessArtType(string path)
		{
			string p = path.ToLowerInvariant();
			if (p.Contains("material"))
			{
				return typeof(Material);
			}
			if (p.Contains("sprite") || p.Contains("texture") || p.Contains("image"))
			{
				return typeof(Texture2D);
			}
			if (p.Contains("audio") || p.Contains("sound") || p.Contains("music"))
			{
				return typeof(AudioClip);
			}
			return null;
		}

		/// <summary>Every prefab and text asset in a folder and the folders under it.</summary>
		public static Object[] LoadAll(string path)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir))
			{
				return new Object[0];
			}
			List<Object> all = new List<Object>();
			foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
				string ext = Path.GetExtension(rel);
				if (ext == ".view" || sTextExtensions.Contains(ext))
				{
					Object o = Load(rel.Substring(0, rel.Length - ext.Length));
					if (o != null)
					{
						all.Add(o);
					}
				}
			}
			return all.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path).OfType<T>().ToArray(); }

		/// <summary>
		/// Loads at once and only reports done a frame later, unlike Unity, which loads in the
		/// background.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }

		/// <summary>
		/// Does nothing and returns nothing, unlike Unity, which frees unreferenced assets and
		/// returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>A load that completes on a later frame: the player loop completes it (running its activation, e.g. a
	/// scene's objects joining the scene) just before the coroutines that wait on it resume, as Unity does.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal int mReadyFrame;
		internal Action mActivate;
		private bool mDone;

		/// <summary>
		/// Complete never reads this, so activation runs even when it is false, unlike Unity, which
		/// holds the operation at 0.9 progress until it is set.
		/// </summary>
		public bool allowSceneActivation = true;

		internal AsyncOperation() { Engine.AddOperation(this); }

		/// <summary>Completes the operation if its frame has come; true when it is done.</summary>
		internal bool Complete()
		{
			if (!mDone && Time.frameCount >= mReadyFrame)
			{
				mDone = true;
				if (mActivate != null)
				{
					mActivate();
				}
			}
			return mDone;
		}

		public bool isDone { get { return mDone; } }

		public float progress { get { return isDone ? 1f : 0.5f; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		private readonly Object mAsset;

		internal ResourceRequest(Object asset) { mAsset = asset; mReadyFrame = Time.frameCount + 1; }

		public Object asset { get { return mAsset; } }
	}

	public class TextAsset : Object
	{
		private readonly byte[] mBytes;

		public TextAsset() : this(new byte[0]) { }

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

		internal TextAsset(byte[] bytes) { mBytes = bytes; }

		public byte[] bytes { get { return mBytes; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(mBytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public override string ToString() { return text; }
	}

	#region Art: blank placeholders
	public class Texture : Object
	{
		internal int mWidth = 100;
		internal int mHeight = 100;

		public int width { get { return mWidth; } set { mWidth = value; } }
		public int height { get { return mHeight; } set { mHeight = value; } }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	/// <summary>A texture that holds its size and pixels; LoadImage reads the size of a PNG or JPEG and keeps the bytes.</summary>
	public class Texture2D : Texture
	{
		private Color[] mPixels;
		private byte[] mEncoded;

		public Texture2D() : this(100, 100) { }

		public Texture2D(int width, int height) { Resize(width, height); }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		private void Resize(int w, int h)
		{
			mWidth = Math.Max(1, w);
			mHeight = Math.Max(1, h);
			mPixels = Enumerable.Repeat(Color.white, mWidth * mHeight).ToArray();
		}

		/// <summary>
		/// Only the size is read; the pixels stay white instead of being decoded as in Unity.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
			{
				return false;
			}
			if (data[0] == 0x89 && data[1] == (byte)'P')
			{
				Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
			}
			else if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 8 < data.Length; i++)
				{
					if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
					{
						Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
						break;
					}
				}
			}
			else
			{
				return false;
			}
			mEncoded = data;
			return true;
		}

		public Color[] GetPixels() { return (Color[])mPixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					block[j * blockWidth + i] = mPixels[(y + j) * mWidth + x + i];
				}
			}
			return block;
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					mPixels[(y + j) * mWidth + x + i] = colors[j * blockWidth + i];
				}
			}
			mEncoded = null;
		}

		public void Apply() { }

		/// <summary>The image as a JPEG: the bytes it was loaded from, or a blank JPEG header of its size.</summary>
		public byte[] EncodeToJPG()
		{
			if (mEncoded != null && mEncoded[0] == 0xFF)
			{
				return mEncoded;
			}
			return new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0, 11, 8, (byte)(mHeight >> 8), (byte)mHeight, (byte)(mWidth >> 8), (byte)mWidth, 1, 1, 0x11, 0, 0xFF, 0xD9 };
		}

		public byte[] EncodeToJPG(int quality) { return EncodeToJPG(); }
	}

	public class Sprite : Object
	{
		private Texture2D mTexture;
		private Rect mRect;

		/// <summary>A blank placeholder: 100 pixels square, a unit in the world.</summary>
		public Sprite() { mTexture = new Texture2D(100, 100); mRect = new Rect(0, 0, 100, 100); }

		/// <summary>
		/// Pivot and pixelsPerUnit are ignored, and bounds always assume 100 pixels a unit,
		/// centred, unlike Unity.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s.mTexture = texture;
			s.mRect = rect;
			s.name = texture == null ? "" : texture.name;
			return s;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }

		public Texture2D texture { get { return mTexture; } }

		public Rect rect { get { return mRect; } }

		/// <summary>The sprite's bounds in world units, at 100 pixels a unit, centred.</summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(mRect.width / 100f, mRect.height / 100f, 0.2f)); } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader, unlike Unity, which gives null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

		public Material() { }

		public Material(Material source)
		{
			if (source != null)
			{
				name = source.name;
				color = source.color;
				mainTexture = source.mainTexture;
				renderQueue = source.renderQueue;
				shader = source.shader;
				foreach (KeyValuePair<string, object> p in source.mProperties)
				{
					mProperties[p.Key] = p.Value;
				}
			}
		}

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public int renderQueue = 2000;

		public void SetFloat(string property, float value) { mProperties[property] = value; }

		public float GetFloat(string property) { object v; return mProperties.TryGetValue(property, out v) && v is float ? (float)v : 0f; }

		public void SetVector(string property, Vector4 value) { mProperties[property] = value; }

		public void SetColor(string property, Color value) { mProperties[property] = value; }

		public void SetTexture(string property, Texture value) { mProperties[property] = value; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Fixed at one second for every clip.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color32[] colors32 = new Color32[0];
		private readonly List<int[]> mSubMeshes = new List<int[]>();

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors32 = new Color32[0];
			mSubMeshes.Clear();
		}

		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			if (channel == 0) uv = uvs.ToArray();
			else uv2 = uvs.ToArray();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			while (mSubMeshes.Count <= submesh)
			{
				mSubMeshes.Add(new int[0]);
			}
			mSubMeshes[submesh] = triangles;
		}

		/// <summary>
		/// The topology is ignored, and the indices are stored as triangles.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetTriangles(indices, submesh); }
	}

	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
	#endregion
}
