// Stand-in for the Unity engine (UnityEngine): scene loading (a scene is a view file, src/Assets/Scenes/<name>.view),
// WWW (a real download over HTTP, or a file), asset bundles (with the scenes they hold) and the download cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		/// <summary>Loads the scene's view; its objects join the scene at once and the operation is done next frame.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in Engine.Roots)
				{
					Object.Destroy(root);
				}
			}
			if (!Resources.SceneExists(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return new AsyncOperation { mReadyFrame = Time.frameCount + 1 };
			}
			return new AsyncOperation { mReadyFrame = Time.frameCount + 1, mActivate = delegate { View.LoadScene(sceneName); } };
		}

		public static void UnloadScene(string sceneName)
		{
			foreach (GameObject root in Engine.Roots.Where(r => r.mScene == sceneName))
			{
				Object.Destroy(root);
			}
		}
	}
}

namespace UnityEngine
{
	/// <summary>A download: http(s) over the network, file:// from disk. It runs in the background; isDone tells.</summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private readonly Task mTask;
		private byte[] mBytes;
		private string mError;

		public WWW(string url)
		{
			this.url = url;
			mTask = Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					{
						mBytes = File.ReadAllBytes(new Uri(url).LocalPath);
						return;
					}
					HttpResponseMessage response = await sClient.GetAsync(url);
					if (!response.IsSuccessStatusCode)
					{
						mError = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					mBytes = await response.Content.ReadAsByteArrayAsync();
				}
				catch (Exception e)
				{
					mError = e.GetBaseException().Message;
				}
			});
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; private set; }

		public bool isDone { get { return mTask.IsCompleted; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		public string error { get { return isDone ? mError : null; } }

		public byte[] bytes { get { return mBytes ?? new byte[0]; } }

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
				t.LoadImage(bytes);
				return t;
			}
		}

		public AssetBundle assetBundle { get { return mError == null && isDone ? new AssetBundle(url, bytes) : null; } }

		public void Dispose() { }
	}

	/// <summary>An asset bundle downloaded from the data server: its assets are the placeholders and views of those
	/// names. The placeholder file names the project paths of the scenes it holds, one a line (e.g.
	/// "assets/assetbundles/maps/map_2.unity"): each is the view file at that path in src/Assets (src/Assets/
	/// AssetBundles/maps/Map_2.view, the case of the letters aside), and can be loaded by its name once the bundle is.</summary>
	public class AssetBundle : Object
	{
		private static readonly Dictionary<string, string> sScenes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal AssetBundle(string url, byte[] bytes)
		{
			name = Path.GetFileName(url);
			foreach (string line in System.Text.Encoding.UTF8.GetString(bytes).Split('\n'))
			{
				string asset = line.Trim();
				int slash = asset.IndexOf('/');
				string view = asset.EndsWith(".unity", StringComparison.OrdinalIgnoreCase) && slash > 0 ? FindFile(Settings.AssetsPath, Path.ChangeExtension(asset.Substring(slash + 1), ".view")) : null;
				if (view != null)
				{
					lock (sScenes)
					{
						sScenes[Path.GetFileNameWithoutExtension(view)] = view;
					}
				}
			}
		}

		/// <summary>The view file of a scene of the bundles loaded so far, or null.</summary>
		internal static string SceneFile(string sceneName)
		{
			lock (sScenes)
			{
				string view;
				return sScenes.TryGetValue(sceneName, out view) ? view : null;
			}
		}

		/// <summary>The file at a relative path under a folder, matching each part's name without regard to case.</summary>
		private static string FindFile(string folder, string relative)
		{
			string path = folder;
			foreach (string part in relative.Split('/'))
			{
				string match = Directory.Exists(path) ? Directory.GetFileSystemEntries(path).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) : null;
				if (match == null)
				{
					return null;
				}
				path = match;
			}
			return File.Exists(path) ? path : null;
		}

		public T LoadAsset<T>(string assetName) where T : Object { return (T)LoadAsset(assetName, typeof(T)); }

		public Object LoadAsset(string assetName, Type type) { return Resources.Load(Path.ChangeExtension(assetName, null), type); }

		public AssetBundleRequest LoadAssetAsync(string assetName) { return new AssetBundleRequest(LoadAsset(assetName, typeof(Object))); }

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		private readonly Object mAsset;

		internal AssetBundleRequest(Object asset) { mAsset = asset; mReadyFrame = Time.frameCount + 1; }

		public Object asset { get { return mAsset; } }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }

		public static bool ClearCache() { return true; }
	}
}
