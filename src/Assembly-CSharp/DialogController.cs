using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base of every dialog and module. DialogManager instantiates the dialog's prefab, calls Initialize(name) and
/// Enter(); the dialog plays its enter animation and calls Entered() when it is in. Hide and Remove call Exit(terminate);
/// the dialog plays its exit animation and calls Exited(), which puts a hidden dialog away (inactive) or terminates and
/// destroys a removed one, then runs the exit complete action.
/// Modules are child dialogs added by DialogManager.AddModule into a panel of their parent dialog.
/// The Slide, Fade and MoveBy helpers animate the dialog's parts with tweens.
/// </summary>
public class DialogController : MonoBehaviour
{
	public DialogType Type = DialogType.UI;		///< UI, Alert or Module
	public bool Modal = false;					///< Whether the dialog blocks the screen behind it
	public bool Tutorial = false;				///< Whether the dialog belongs to the tutorial UI
	public int SortingOrder = 0;				///< Dialogs with a higher order are in front

	private List<DialogController> mModules = new List<DialogController>();
	private bool mTerminate = false;

	/// <summary>
	/// The name the dialog was shown by.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// The dialog a module was added to (null for a dialog).
	/// </summary>
	public DialogController ModuleParent { get; set; }

	/// <summary>
	/// The modules added to this dialog.
	/// </summary>
	public List<DialogController> Modules { get { return mModules; } }

	public bool IsEntering { get; set; }
	public bool IsEntered { get; set; }
	public bool IsExiting { get; set; }
	public bool IsExited { get; set; }

	/// <summary>
	/// Run once when the dialog has entered.
	/// </summary>
	public Action EnterCompleteAction { get; set; }

	/// <summary>
	/// Run once when the dialog has exited.
	/// </summary>
	public Action ExitCompleteAction { get; set; }

	/// <summary>
	/// Sets the dialog up after it is created: it takes its name and goes under its UI root (a module is already in
	/// its parent's panel).
	/// </summary>
	public virtual bool Initialize(string name)
	{
		Name = name;

		Transform parent = null;
		if (Type == DialogType.Alert)
		{
			parent = DialogManager.Instance.AlertParent;
		}
		else if (Type != DialogType.Module)
		{
			parent = (Tutorial && DialogManager.Instance.TutorialUIParent != null) ? DialogManager.Instance.TutorialUIParent : DialogManager.Instance.UIParent;
		}

		if (parent != null)
		{
			transform.SetParent(parent, false);
		}

		return true;
	}

	/// <summary>
	/// Starts entering; the dialog calls Entered() when its enter animation is done.
	/// </summary>
	public virtual void Enter()
	{
		IsEntering = true;
		IsEntered = false;
		IsExiting = false;
		IsExited = false;
	}

	/// <summary>
	/// The dialog is in: runs the enter complete action.
	/// </summary>
	public virtual void Entered()
	{
		IsEntering = false;
		IsEntered = true;

		Action onEntered = EnterCompleteAction;
		EnterCompleteAction = null;
		if (onEntered != null)
		{
			onEntered();
		}

		if (ModuleParent == null && DialogManager.Instance.DialogEnteredDelegate != null)
		{
			DialogManager.Instance.DialogEnteredDelegate();
		}
	}

	/// <summary>
	/// Starts exiting, to be hidden or (terminate) removed; the dialog calls Exited() when its exit animation is done.
	/// </summary>
	public virtual void Exit(bool terminate)
	{
		mTerminate = terminate;
		IsEntering = false;
		IsExiting = true;
		IsExited = false;
	}

	/// <summary>
	/// The dialog is out: a hidden dialog goes inactive among DialogManager's inactive dialogs, a removed one (or module)
	/// is terminated; then the exit complete action runs.
	/// </summary>
	public virtual void Exited()
	{
		if (IsExited)
		{
			return;
		}

		IsExiting = false;
		IsEntered = false;
		IsExited = true;

		DialogManager manager = DialogManager.Instance;
		if (ModuleParent != null)
		{
			if (mTerminate)
			{
				ModuleParent.RemoveModule(this);
				Terminate();
			}
		}
		else if (mTerminate)
		{
			DialogController active;
			if (Name != null && manager.mActiveDialogs.TryGetValue(Name, out active) && active == this)
			{
				manager.mActiveDialogs.Remove(Name);
			}
			manager.RemoveDisabledDialog(this);
			Terminate();
		}
		else
		{
			if (Name != null)
			{
				manager.mActiveDialogs.Remove(Name);
				manager.mInactiveDialogs[Name] = this;
			}
			gameObject.SetActive(false);
		}

		Action onExited = ExitCompleteAction;
		ExitCompleteAction = null;
		if (onExited != null)
		{
			onExited();
		}

		if (ModuleParent == null && manager.DialogExitedDelegate != null)
		{
			manager.DialogExitedDelegate();
		}
	}

	/// <summary>
	/// Ends the dialog: its modules are terminated and its object destroyed.
	/// </summary>
	public virtual void Terminate()
	{
		List<DialogController> modules = new List<DialogController>(mModules);
		mModules.Clear();
		for (int i = 0; i < modules.Count; i++)
		{
			if (modules[i] != null)
			{
				modules[i].Terminate();
			}
		}

		Destroy(gameObject);
	}

	public virtual void Update()
	{
	}

	public void AddModule(DialogController module)
	{
		mModules.Add(module);
	}

	public void RemoveModule(DialogController module)
	{
		mModules.Remove(module);
	}

	/// <summary>
	/// Places the dialog at an anchored position.
	/// </summary>
	public void SetPosition(Vector2 position)
	{
		GetComponent<RectTransform>().anchoredPosition = position;
	}

	#region Animation helpers
	/// <summary>
	/// Moves an object by an amount at once.
	/// </summary>
	public void MoveBy(GameObject obj, Vector3 amount)
	{
		obj.transform.localPosition += amount;
	}

	public void SlideUp(GameObject obj, float distance, float time, Action onComplete, float delay, EaseType ease = EaseType.Linear)
	{
		Slide(obj, new Vector3(0f, distance, 0f), time, onComplete, delay, ease);
	}

	public void SlideDown(GameObject obj, float distance, float time, Action onComplete, float delay, EaseType ease = EaseType.Linear)
	{
		Slide(obj, new Vector3(0f, -distance, 0f), time, onComplete, delay, ease);
	}

	public void SlideLeft(GameObject obj, float distance, float time, Action onComplete, float delay, EaseType ease = EaseType.Linear)
	{
		Slide(obj, new Vector3(-distance, 0f, 0f), time, onComplete, delay, ease);
	}

	public void SlideRight(GameObject obj, float distance, float time, Action onComplete, float delay, EaseType ease = EaseType.Linear)
	{
		Slide(obj, new Vector3(distance, 0f, 0f), time, onComplete, delay, ease);
	}

	/// <summary>
	/// Fades an object's alpha (its image or text, else its canvas group, else its sprite) from one value to another.
	/// </summary>
	public void Fade(GameObject obj, float from, float to, float time, Action onComplete = null, float delay = 0f, EaseType ease = EaseType.Linear)
	{
		SetAlpha(obj, from);

		TweenSequence seq = Tween.CreateSequence("Fade", obj, onComplete, delay);
		seq.AddClip(Tween.OnUpdate(delegate(float f) { SetAlpha(obj, from + (to - from) * f); }, time, ease));
		seq.Play();
	}

	/// <summary>
	/// Fades the alpha of every image and text in an object and its children from one value to another.
	/// </summary>
	public void FadeContents(GameObject obj, float from, float to, float time, Action onComplete = null, float delay = 0f, EaseType ease = EaseType.Linear)
	{
		Graphic[] graphics = obj.GetComponentsInChildren<Graphic>();
		SetAlpha(graphics, from);

		TweenSequence seq = Tween.CreateSequence("FadeContents", obj, onComplete, delay);
		seq.AddClip(Tween.OnUpdate(delegate(float f) { SetAlpha(graphics, from + (to - from) * f); }, time, ease));
		seq.Play();
	}

	private void Slide(GameObject obj, Vector3 distance, float time, Action onComplete, float delay, EaseType ease)
	{
		Transform t = obj.transform;
		Vector3 moved = Vector3.zero;

		TweenSequence seq = Tween.CreateSequence("Slide", obj, onComplete, delay);
		seq.AddClip(Tween.OnUpdate(delegate(float f) {
			Vector3 offset = distance * f;
			t.localPosition += offset - moved;
			moved = offset;
		}, time, ease));
		seq.Play();
	}

	private static void SetAlpha(GameObject obj, float alpha)
	{
		Graphic graphic = obj.GetComponent<Graphic>();
		if (graphic != null)
		{
			Color c = graphic.color;
			graphic.color = new Color(c.r, c.g, c.b, alpha);
			return;
		}

		CanvasGroup group = obj.GetComponent<CanvasGroup>();
		if (group != null)
		{
			group.alpha = alpha;
			return;
		}

		SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
		if (sprite != null)
		{
			Color c = sprite.color;
			sprite.color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	private static void SetAlpha(Graphic[] graphics, float alpha)
	{
		for (int i = 0; i < graphics.Length; i++)
		{
			if (graphics[i] != null)
			{
				Color c = graphics[i].color;
				graphics[i].color = new Color(c.r, c.g, c.b, alpha);
			}
		}
	}
	#endregion
}
