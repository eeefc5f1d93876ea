// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the components
// hold their values and events; a Button's onClick runs the controller methods the prefab bound and the listeners
// added in code. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>An event with the calls the prefab bound (persistent: a target object, a method and an optional
	/// argument, a value or an object) and the listeners added in code.</summary>
	public abstract class UnityEventBase
	{
		private class PersistentCall
		{
			public Object Target;
			public string Method;
			public string Argument;
			public Object ObjectArgument;
		}

		private readonly List<PersistentCall> mPersistent = new List<PersistentCall>();

		internal void AddPersistent(Object target, string method, string argument, Object objectArgument = null)
		{
			mPersistent.Add(new PersistentCall { Target = target, Method = method, Argument = argument, ObjectArgument = objectArgument });
		}

		public int GetPersistentEventCount() { return mPersistent.Count; }

		public string GetPersistentMethodName(int index) { return mPersistent[index].Method; }

		internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (PersistentCall c in mPersistent)
			{
				Object target;
				Object objectArgument = null;
				if (!Object.IsNull(c.ObjectArgument) && !map.TryGetValue(c.ObjectArgument, out objectArgument))
				{
					objectArgument = c.ObjectArgument;
				}
				copy.mPersistent.Add(new PersistentCall { Target = map.TryGetValue(c.Target, out target) ? target : c.Target, Method = c.Method, Argument = c.Argument, ObjectArgument = objectArgument });
			}
			return copy;
		}

		protected void InvokePersistent(object dynamicArg, bool hasDynamicArg)
		{
			foreach (PersistentCall c in mPersistent.ToArray())
			{
				if (Object.IsNull(c.Target))
				{
					continue;
				}
				MethodInfo m = c.Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(x => x.Name == c.Method && x.GetParameters().Length <= 1)
					.OrderByDescending(x => x.GetParameters().Length == (c.Argument != null || hasDynamicArg ? 1 : 0))
					.FirstOrDefault();
				if (m == null)
				{
					Debug.LogError("Bound method " + c.Target.GetType().Name + "." + c.Method + " not found.");
					continue;
				}
				object[] args = null;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1)
				{
					Type pt = ps[0].ParameterType;
					args = new[] { c.ObjectArgument != null ? c.ObjectArgument : c.Argument == null ? dynamicArg : pt.IsEnum ? Enum.Parse(pt, c.Argument) : Convert.ChangeType(c.Argument, pt, System.Globalization.CultureInfo.InvariantCulture) };
				}
				try
				{
					m.Invoke(c.Target, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> mListeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { mListeners.Add(call); }

		public void RemoveListener(UnityAction call) { mListeners.Remove(call); }

		public void RemoveAllListeners() { mListeners.Clear(); }

		public void Invoke()
		{
			InvokePersistent(null, false);
			foreach (UnityAction a in mListeners.ToArray())
			{
				a();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }

		public void RemoveListener(UnityAction<T0> call) { mListeners.Remove(call); }

		public void RemoveAllListeners() { mListeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0, true);
			foreach (UnityAction<T0> a in mListeners.ToArray())
			{
				a(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }

	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }

	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
		UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
		Submit = 15, Cancel = 16
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		internal void Fire(EventTriggerType type, BaseEventData data)
		{
			foreach (Entry e in triggers.ToArray())
			{
				if (e.eventID == type)
				{
					e.callback.Invoke(data);
				}
			}
		}
	}

	/// <summary>The event system: the object selected now (the button being pressed, or a focused input field).</summary>
	public class EventSystem : UIBehaviour
	{
		private static EventSystem sCurrent;
		private GameObject mSelected;

		public static EventSystem current
		{
			get { return sCurrent; }
			set { sCurrent = value; }
		}

		protected virtual void OnEnable()
		{
			if (sCurrent == null)
			{
				sCurrent = this;
			}
		}

		public GameObject currentSelectedGameObject { get { return mSelected; } }

		public void SetSelectedGameObject(GameObject selected) { mSelected = selected; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>
		/// This is always null in this stub; Unity gives the default UI material.
		/// </summary>
		public Material defaultMaterial { get { return null; } }

		/// <summary>
		/// Both dirty calls do nothing here, because nothing is drawn or rebuilt; in Unity they
		/// mark the graphic for a mesh or full rebuild.
		/// </summary>
		public virtual void SetVerticesDirty() { }

		public virtual void SetAllDirty() { }
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
		public bool preserveAspect;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
		public bool resizeTextForBestFit;

		/// <summary>The width the text wants: half the font size a character, on its longest line.</summary>
		public float preferredWidth
		{
			// This is a rough estimate from character counts; Unity measures the text with the
			// font's glyph metrics.
			get { return string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; }
		}

		/// <summary>The height the text wants: 1.2 times the font size a line, its lines wrapped at the rect's width.</summary>
		public float preferredHeight
		{
			get
			{
				if (string.IsNullOrEmpty(text))
				{
					return 0f;
				}
				float width = Math.Max(1f, rectTransform == null ? 100f : rectTransform.rect.width);
				int lines = text.Split('\n').Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / width)));
				return lines * fontSize * 1.2f;
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : Events.UnityEvent<bool> { }

		private bool mIsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn != value)
				{
					mIsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : Events.UnityEvent<string> { }

		public class SubmitEvent : Events.UnityEvent<string> { }

		private string mText = "";

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text
		{
			get { return mText; }
			set
			{
				string v = value ?? "";
				if (v != mText)
				{
					mText = v;
					onValueChanged.Invoke(v);
				}
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Vector2 velocity;
		public float verticalNormalizedPosition;
		public float horizontalNormalizedPosition;
		public bool horizontal = true;
		public bool vertical = true;
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
		public float referencePixelsPerUnit = 100f;

		/// <summary>How many screen pixels a canvas unit is: with ScaleWithScreenSize, the width and height ratios to the
		/// reference resolution, mixed in log space by matchWidthOrHeight.</summary>
		internal float ScaleFactor
		{
			get
			{
				// ConstantPhysicalSize also gives 1 here, while Unity derives its factor from the
				// screen dpi; ScaleWithScreenSize only mixes width and height, with no other
				// screen match modes.
				if (uiScaleMode != ScaleMode.ScaleWithScreenSize)
				{
					return 1f;
				}
				double w = Math.Log(Screen.width / referenceResolution.x, 2), h = Math.Log(Screen.height / referenceResolution.y, 2);
				return (float)Math.Pow(2, w + (h - w) * matchWidthOrHeight);
			}
		}
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	public class VertexHelper
	{
		private readonly List<UIVertex> mVertices = new List<UIVertex>();

		public int currentVertCount { get { return mVertices.Count; } }

		public void Clear() { mVertices.Clear(); }

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			stream.AddRange(mVertices);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts) { mVertices.AddRange(verts); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public Graphic graphic { get { return GetComponent<Graphic>(); } }

		public abstract void ModifyMesh(VertexHelper vh);

		protected virtual void OnValidate() { }
	}
}
