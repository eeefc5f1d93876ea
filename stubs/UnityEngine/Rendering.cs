// Stand-in for the Unity engine (UnityEngine): cameras (orthographic screen/world mapping), renderers, text meshes,
// particle systems, animators, canvases, 2D colliders and ray hits. Nothing is drawn; each holds its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Holds camera, renderer, particle, animator, canvas and 2D-collider state as plain fields.
	/// Camera converts screen, viewport and world points around its position, and Canvas.Refresh
	/// sizes each root canvas to the screen through its CanvasScaler. Animator.Step raises clip
	/// events from elapsed frame time, and Physics2D tests colliders' bounds against a ray's
	/// origin.
	/// </summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = Color.black;

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.AllSceneObjects())
				{
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
						{
							return c;
						}
					}
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public int pixelWidth { get { return Screen.width; } }

		public int pixelHeight { get { return Screen.height; } }

		private float HalfHeight { get { return orthographicSize; } }

		private float HalfWidth { get { return orthographicSize * aspect; } }

		/// <summary>
		/// Uses orthographic math for every camera and ignores its rotation, unlike Unity, which
		/// projects in perspective when orthographic is false and follows the camera's facing.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x - 0.5f) * 2f * HalfWidth, p.y + (v.y - 0.5f) * 2f * HalfHeight, p.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3((w.x - p.x) / (2f * HalfWidth) + 0.5f, (w.y - p.y) / (2f * HalfHeight) + 0.5f, w.z - p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }

		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }

		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }

		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }

		/// <summary>
		/// The ray starts at z offset 0 and points along world forward, unlike Unity, whose ray
		/// starts on the near clip plane and follows the camera's facing.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), Vector3.forward); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material sharedMaterial;

		/// <summary>
		/// Gives the shared material itself, creating one if there is none, unlike Unity, which
		/// gives the renderer its own copy on first use.
		/// </summary>
		public Material material
		{
			get
			{
				if (sharedMaterial == null)
				{
					sharedMaterial = new Material { name = name };
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get { return new[] { material }; }
			set { sharedMaterial = value == null || value.Length == 0 ? null : value[0]; }
		}

		/// <summary>
		/// The size is the object's scale, not the extent of its mesh or sprite as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// <summary>
		/// Gives the shared mesh itself, unlike Unity, which copies it for this filter on first
		/// use.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public TextAnchor anchor;
	}

	/// <summary>A particle system that keeps its particles' state; Play emits maxParticles particles, Stop clears them.</summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get { return lifetime; } set { lifetime = value; } }
		}

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct EmissionModule
		{
			internal ParticleSystem mSystem;
			public bool enabled { get { return mSystem.mEmissionEnabled; } set { mSystem.mEmissionEnabled = value; } }
			public MinMaxCurve rate { get { return mSystem.mRate; } set { mSystem.mRate = value; } }
		}

		public struct TextureSheetAnimationModule
		{
			internal ParticleSystem mSystem;
			public float cycleCount { get { return mSystem.mCycleCount; } set { mSystem.mCycleCount = value; } }
		}

		internal bool mEmissionEnabled = true;
		internal MinMaxCurve mRate = new MinMaxCurve(10f);
		internal float mCycleCount = 1f;
		private Particle[] mParticles = new Particle[0];
		private bool mPlaying;

		public float duration = 1f;
		public float startSpeed = 1f;
		public float startSize = 1f;
		public float startLifetime = 1f;
		public Vector3 startRotation3D;
		public int maxParticles = 10;

		public EmissionModule emission { get { return new EmissionModule { mSystem = this }; } }

		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule { mSystem = this }; } }

		public bool isPlaying { get { return mPlaying; } }

		public int particleCount { get { return mParticles.Length; } }

		/// <summary>
		/// Every particle appears at once and never moves or ages, and the emission rate is
		/// ignored, unlike Unity, which emits over time.
		/// </summary>
		public void Play()
		{
			mPlaying = true;
			int count = mEmissionEnabled ? maxParticles : 0;
			mParticles = Enumerable.Range(0, count).Select(i => new Particle
			{
				position = transform.position,
				velocity = Vector3.up * startSpeed,
				lifetime = startLifetime,
				startLifetime = startLifetime
			}).ToArray();
		}

		/// <summary>
		/// Removes the particles at once, while Unity's default stop only ends emission and lets
		/// live particles finish.
		/// </summary>
		public void Stop()
		{
			mPlaying = false;
			mParticles = new Particle[0];
		}

		public void Clear() { mParticles = new Particle[0]; }

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, mParticles.Length);
			Array.Copy(mParticles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size) { mParticles = particles.Take(size).ToArray(); }
	}

	/// <summary>An event of an animation clip: when the clip passes its time, the method of that name is called on the
	/// object's scripts.</summary>
	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();

		public float speed = 1f;

		/// <summary>The events of the clip that the controller's default state plays from when the object is enabled
		/// (the prefab's animation data, given in the view).</summary>
		[SerializeField] private AnimationEvent[] events = new AnimationEvent[0];
		private float mTime;
		private int mLastFrame = -2;

		/// <summary>Plays the clips on by a frame and raises the events they pass; the player loop calls it after
		/// Update, as Unity evaluates its animators.</summary>
		internal static void UpdateAll()
		{
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
			{
				a.Step();
			}
		}

		private void Step()
		{
			if (!enabled || events == null || events.Length == 0)
			{
				return;
			}
			if (mLastFrame != Time.frameCount - 1)
			{
				mTime = 0f;
			}
			mLastFrame = Time.frameCount;
			float from = mTime;
			mTime += Time.deltaTime * speed;
			foreach (AnimationEvent e in events)
			{
				if (e.time >= from && e.time < mTime)
				{
					gameObject.SendMessage(e.functionName);
				}
			}
		}

		public void SetBool(string name, bool value) { mParameters[name] = value; }

		public bool GetBool(string name) { object v; return mParameters.TryGetValue(name, out v) && (bool)v; }

		public void SetTrigger(string name) { mParameters[name] = true; }
	}

	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	/// <summary>A canvas; a root canvas fills the screen: its rect is the screen in canvas units (its CanvasScaler's
	/// scale factor), and in camera space it stands at planeDistance before its camera, scaled to fill the view.</summary>
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public bool overridePixelPerfect;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		public float scaleFactor
		{
			get
			{
				UI.CanvasScaler scaler = GetComponent<UI.CanvasScaler>();
				return scaler == null ? 1f : scaler.ScaleFactor;
			}
		}

		/// <summary>Lays out every root canvas; the player loop calls it each frame.</summary>
		internal static void RefreshAll()
		{
			foreach (Canvas c in Object.FindObjectsOfType<Canvas>())
			{
				c.Refresh();
			}
		}

		internal void Refresh()
		{
			RectTransform rt = transform as RectTransform;
			if (rt == null || (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null) || renderMode == RenderMode.WorldSpace)
			{
				return;
			}
			float f = scaleFactor;
			rt.sizeDelta = new Vector2(Screen.width / f, Screen.height / f);
			if (renderMode == RenderMode.ScreenSpaceCamera && worldCamera != null)
			{
				float s = 2f * worldCamera.orthographicSize / Screen.height * f;
				rt.localScale = new Vector3(s, s, s);
				rt.position = worldCamera.transform.position + Vector3.forward * planeDistance;
			}
			else
			{
				rt.localScale = Vector3.one;
				rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			}
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class CanvasRenderer : Component
	{
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;

		internal virtual Vector2 Size { get { return Vector2.one; } }

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Size.x * Math.Abs(s.x), Size.y * Math.Abs(s.y), 0f));
			}
		}

		/// <summary>
		/// Treats the collider as an axis-aligned box and ignores rotation, unlike Unity.
		/// </summary>
		public virtual bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2 Size { get { return size; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Vector2 Size { get { return new Vector2(radius * 2f, radius * 2f); } }

		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			return Vector2.Distance(point, transform.TransformPoint(offset)) <= radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>The first enabled, active 2D collider under the ray's point (the cameras are orthographic, looking
		/// along z).</summary>
		public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
		{
			foreach (GameObject go in Engine.AllSceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Collider2D c in go.GetComponents<Collider2D>())
				{
					if (c.enabled && c.OverlapPoint(ray.origin))
					{
						return new RaycastHit2D { collider = c, point = ray.origin };
					}
				}
			}
			return new RaycastHit2D();
		}
	}

	public struct LayerMask
	{
		private static readonly List<string> sLayers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>
		/// An unknown name is added as a new layer while fewer than 32 exist, unlike Unity, which
		/// gives -1 for it.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			lock (sLayers)
			{
				int i = sLayers.IndexOf(layerName);
				if (i < 0 && sLayers.Count < 32)
				{
					sLayers.Add(layerName);
					i = sLayers.Count - 1;
				}
				return i;
			}
		}
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
	}
}
