// Stand-in for the Unity engine (UnityEngine): the host's side, which the Player and the tests use in Unity's place:
// run frames, set touches and keys, click a button by its object's path, pause and quit, and print the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static bool sTouchHeld;
		private static Vector2 sTouchPosition;
		private static bool sTouchQueued;
		private static GameObject sPressed;

		/// <summary>Instantiates a prefab into the scene under the given name, as a scene object would stand.</summary>
		public static GameObject Spawn(string prefabPath, string name)
		{
			GameObject prefab = Resources.Load<GameObject>(prefabPath);
			if (prefab == null)
			{
				throw new ArgumentException("No view for the prefab " + prefabPath);
			}
			GameObject go = (GameObject)Object.Instantiate(prefab);
			go.name = name;
			return go;
		}

		/// <summary>Runs frames of the player loop; a touch that is held stays down (stationary) through them.</summary>
		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (sTouchHeld && !sTouchQueued)
				{
					Input.QueueTouch(new Touch { position = sTouchPosition, phase = TouchPhase.Stationary });
				}
				sTouchQueued = false;
				Engine.Frame();
			}
		}

		/// <summary>Runs frames until the condition holds, at most the given count; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Frames(1);
				System.Threading.Thread.Sleep(1);
			}
			return condition();
		}

		private static void Touch(TouchPhase phase, float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Input.QueueTouch(new Touch { position = p, deltaPosition = sTouchHeld ? p - sTouchPosition : Vector2.zero, phase = phase, tapCount = 1 });
			sTouchQueued = true;
			sTouchPosition = p;
			sTouchHeld = phase != TouchPhase.Ended;
			Frames(1);
		}

		/// <summary>A finger goes down at a screen point; one frame runs.</summary>
		public static void TouchDown(float x, float y) { Touch(TouchPhase.Began, x, y); }

		/// <summary>The finger moves to a screen point; one frame runs.</summary>
		public static void TouchMove(float x, float y) { Touch(TouchPhase.Moved, x, y); }

		/// <summary>The finger lifts at a screen point (the UI object it went down on gets pointer up); one frame runs.</summary>
		public static void TouchUp(float x, float y)
		{
			if (sPressed != null)
			{
				EventTrigger trigger = sPressed.GetComponent<EventTrigger>();
				sPressed = null;
				if (trigger != null)
				{
					trigger.Fire(EventTriggerType.PointerUp, new PointerEventData());
				}
			}
			Touch(TouchPhase.Ended, x, y);
		}

		/// <summary>A finger goes down on the UI object at the path, at its screen point: its event triggers get pointer
		/// down, and pointer up when the finger lifts (as the event system sends them to the object under the finger), so
		/// that a drag between holds it; one frame runs. Null when done, else why not.</summary>
		public static string TouchDown(string path)
		{
			GameObject go = Find(path);
			EventTrigger trigger = go == null ? null : go.GetComponent<EventTrigger>();
			if (trigger == null)
			{
				return "no active EventTrigger at " + path;
			}
			sPressed = go;
			trigger.Fire(EventTriggerType.PointerDown, new PointerEventData { selectedObject = go });
			Vector2 p = ScreenPoint(go.transform);
			TouchDown(p.x, p.y);
			return null;
		}

		/// <summary>Several fingers (a four- or five-finger touch) go down together in a row from a screen point, 40
		/// pixels apart, and lift the frame after; two frames run.</summary>
		public static void Fingers(int count, float x, float y)
		{
			foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
			{
				for (int i = 0; i < count; i++)
				{
					Input.QueueTouch(new Touch { fingerId = i, position = new Vector2(x + 40f * i, y), phase = phase, tapCount = 1 });
				}
				sTouchQueued = true;
				Frames(1);
			}
		}

		/// <summary>A key goes down and up over two frames.</summary>
		public static void Key(KeyCode key)
		{
			Input.QueueKey(key, true);
			Frames(1);
			Input.QueueKey(key, false);
			Frames(1);
		}

		/// <summary>Presses the UI object at the path (from a root, e.g. "UI/PreGameDialog(Clone)/Play", or by name): its
		/// event triggers get pointer down, up and click, a Button runs its onClick and a Toggle flips. Null when done,
		/// else why not.</summary>
		public static string Click(string path)
		{
			GameObject go = Find(path);
			if (go == null)
			{
				return "no active object at " + path;
			}
			Selectable selectable = go.GetComponent<Selectable>();
			if (selectable != null && (!selectable.interactable || !selectable.enabled))
			{
				return path + " is not interactable";
			}
			foreach (Transform t in go.transform.GetComponentsInParent<Transform>())
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable)
				{
					return path + " is in a group that is not interactable";
				}
			}
			EventSystem es = EventSystem.current;
			if (es != null)
			{
				es.SetSelectedGameObject(go);
			}
			PointerEventData data = new PointerEventData { selectedObject = go };
			EventTrigger trigger = go.GetComponent<EventTrigger>();
			if (trigger != null)
			{
				trigger.Fire(EventTriggerType.PointerDown, data);
				trigger.Fire(EventTriggerType.PointerUp, data);
				trigger.Fire(EventTriggerType.PointerClick, data);
			}
			Button button = go.GetComponent<Button>();
			if (button != null)
			{
				button.onClick.Invoke();
			}
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
			{
				toggle.isOn = !toggle.isOn;
			}
			if (es != null)
			{
				es.SetSelectedGameObject(null);
			}
			if (trigger == null && button == null && toggle == null)
			{
				return path + " has no Button, Toggle or EventTrigger";
			}
			Frames(1);
			return null;
		}

		/// <summary>The active object at a path of names from any object of the first name; "Name[n]" is the n-th
		/// active child of that name, from 0, where siblings share a name.</summary>
		private static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject root in Engine.AllSceneObjects().Where(o => o.activeInHierarchy && o.name == parts[0]).ToList())
			{
				GameObject go = root;
				for (int i = 1; i < parts.Length && go != null; i++)
				{
					string name = parts[i];
					int index = 0;
					if (name.EndsWith("]") && name.Contains("["))
					{
						index = int.Parse(name.Substring(name.LastIndexOf('[') + 1).TrimEnd(']'));
						name = name.Substring(0, name.LastIndexOf('['));
					}
					go = go.transform.Children.Select(c => c.gameObject).Where(c => c.activeInHierarchy && c.name == name).Skip(index).FirstOrDefault();
				}
				if (go != null)
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>Types text into the InputField at the path.</summary>
		public static string Type(string path, string text)
		{
			GameObject go = Find(path);
			InputField field = go == null ? null : go.GetComponent<InputField>();
			if (field == null)
			{
				return "no active InputField at " + path;
			}
			field.text = text;
			field.onEndEdit.Invoke(text);
			Frames(1);
			return null;
		}

		/// <summary>The app goes to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused)
		{
			Engine.Broadcast("OnApplicationPause", paused);
			Frames(1);
		}

		/// <summary>The app quits: OnApplicationQuit, then every object is destroyed.</summary>
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit", null);
			Engine.Reset();
		}

		/// <summary>Destroys every object in the scene, so that a new run starts from nothing.</summary>
		public static void Reset() { Engine.Reset(); }

		/// <summary>The log lines so far, and the exceptions the loop caught.</summary>
		public static List<string> LogLines { get { return Debug.Lines; } }

		public static List<Exception> Exceptions { get { return Debug.Exceptions; } }

		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				path = t.name + "/" + path;
			}
			return path;
		}

		#region The screen as text
		/// <summary>The screen as text: the active objects under each root, indented, with their texts, sprites (a Spine
		/// skeleton by the animation it plays), buttons and screen positions. Objects that show nothing and hold nothing
		/// that shows, and objects scaled to nothing, are left out.</summary>
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in Engine.Roots)
			{
				if (root.activeInHierarchy)
				{
					Describe(root.transform, 0, sb);
				}
			}
			return sb.ToString();
		}

		private static bool Describe(Transform t, int depth, StringBuilder sb)
		{
			GameObject go = t.gameObject;
			// a hidden object, or one scaled to nothing (not drawn), is not on the screen
			if (!go.activeInHierarchy || t.localScale.x == 0f || t.localScale.y == 0f)
			{
				return false;
			}
			string self = Shows(go);
			StringBuilder children = new StringBuilder();
			foreach (Transform c in t.Children.ToArray())
			{
				Describe(c, depth + 1, children);
			}
			if (self == null && children.Length == 0 && depth > 0)
			{
				return false;
			}
			Vector2 sp = ScreenPoint(t);
			sb.Append(new string(' ', depth * 2)).Append(go.name);
			if (self != null)
			{
				sb.Append(self);
			}
			sb.Append(string.Format(CultureInfo.InvariantCulture, " @({0:0},{1:0})", sp.x, sp.y)).Append('\n');
			sb.Append(children);
			return true;
		}

		private static string Shows(GameObject go)
		{
			StringBuilder sb = new StringBuilder();
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			{
				sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			}
			TextMesh mesh = go.GetComponent<TextMesh>();
			if (mesh != null && !string.IsNullOrEmpty(mesh.text))
			{
				sb.Append(" \"").Append(mesh.text.Replace("\n", "\\n")).Append('"');
			}
			Image image = go.GetComponent<Image>();
			if (image != null && image.enabled && image.sprite != null)
			{
				sb.Append(" [").Append(image.sprite.name).Append(']');
			}
			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null && sprite.enabled && sprite.sprite != null)
			{
				sb.Append(" [").Append(sprite.sprite.name).Append(']');
			}
			// a Spine skeleton (stubs/Spine) draws its mesh: shown by the animation it plays
			SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
			if (skeleton != null && skeleton.enabled && skeleton.state != null)
			{
				sb.Append(" <").Append(skeleton.AnimationName).Append('>');
			}
			Button button = go.GetComponent<Button>();
			if (button != null)
			{
				sb.Append(button.interactable ? " (button)" : " (button, off)");
			}
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
			{
				sb.Append(toggle.isOn ? " (toggle on)" : " (toggle off)");
			}
			InputField field = go.GetComponent<InputField>();
			if (field != null)
			{
				sb.Append(" (input \"").Append(field.text).Append("\")");
			}
			return sb.Length == 0 ? null : sb.ToString();
		}

		/// <summary>Where an object stands on the screen, in pixels from the lower left: a UI object by its canvas (the
		/// canvas fills the screen at its scaler's reference resolution), any other object through the nearest camera in
		/// the scene around it (a map's own camera), else the main camera.</summary>
		private static Vector2 ScreenPoint(Transform t)
		{
			Canvas canvas = t.GetComponentInParent<Canvas>();
			if (canvas != null && t is RectTransform)
			{
				Transform ct = canvas.transform;
				Vector3 local = ct.InverseTransformPoint(t.position);
				CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
				float scale = scaler == null ? 1f : UnityEngine.Screen.height / Math.Max(1f, scaler.referenceResolution.y);
				return new Vector2(UnityEngine.Screen.width / 2f + local.x * scale, UnityEngine.Screen.height / 2f + local.y * scale);
			}
			Camera cam = null;
			for (Transform a = t.parent; a != null && cam == null; a = a.parent)
			{
				cam = a.GetComponentInChildren<Camera>();
			}
			cam = cam ?? Camera.main;
			return cam == null ? (Vector2)t.position : (Vector2)cam.WorldToScreenPoint(t.position);
		}
		#endregion
	}
}
