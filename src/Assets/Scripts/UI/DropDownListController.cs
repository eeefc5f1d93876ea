/*
 * Runs a drop-down list. SetSelection shows a value on the main button and can record a parent for
 * the frame to move under while the list is open. Open clamps the frame's vertical position,
 * clears the shown text and tweens the frame open. When that tween ends, Opened creates one button
 * per item from a resource prefab. Clicking an item calls Close, which destroys the buttons,
 * writes the choice by reflection onto a named property of a DialogController on InputReciever,
 * and tweens the frame shut. Closed then moves the frame back and shows the choice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;

public class DropDownListController : MonoBehaviour
{
	public List<string> 		Items = new List<string>();
	public GameObject 			SelectionFrame;
	public GameObject 			MainButton;
	public GameObject 			InputReciever;
	public string  				InputProperty;

	/// <summary>
	/// Holds the last value set or picked; it is empty while the list is open.
	/// </summary>
	private string				mSelection;
	/// <summary>
	/// Only a non-null argument to SetSelection sets this field, and nothing clears it.
	/// </summary>
	private GameObject			mActiveParent;
	private List<GameObject> 	Buttons = new List<GameObject>();

	/// <summary>
	/// Each item row is this tall, and the open frame's height is Items.Count times this value.
	/// </summary>
	private float				mHeightPerItem = 32;


	private void Start()
	{

	}

	private void Update()
	{

	}

	public void SetSelection(string s , GameObject activeParent = null)
	{
		mSelection = s;
		MainButton.GetComponentInChildren<Text>().text = mSelection;

		if(activeParent != null)
		{
			mActiveParent = activeParent;
		}
	}
	
	public void Open()
	{

		if(mActiveParent != null)
		{
			SelectionFrame.transform.SetParent(mActiveParent.transform, true);
		}

		// The frame is kept inside a fixed 1000-unit band. For example, 10 items give height 320
		// and adjust 340, so anchoredPosition.y is clamped to the range -340 to 340.
		float height = Items.Count * mHeightPerItem;
		float parentH = 1000;
		float adjust = (parentH - height) * 0.5f;

		RectTransform rt = SelectionFrame.GetComponent<RectTransform>();
		Vector2 pos = rt.anchoredPosition;

		if(pos.y < -adjust)
		{
			rt.anchoredPosition = new Vector2(pos.x, -adjust);
		}
		else if(pos.y > adjust)
		{
			rt.anchoredPosition = new Vector2(pos.x, adjust);
		}


		mSelection = string.Empty;
		MainButton.GetComponentInChildren<Text>().text = mSelection;

		// Opened runs when the sequence finishes, so item buttons appear only after the frame has
		// grown.
		Tween.CreateSequence("open", SelectionFrame, Opened)
			.AddClip(Tween.OnUpdate(AnimateOpen, 0.5f))
				.Play();

		// Restores full opacity, undoing the fade that AnimateClose applies.
		SelectionFrame.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	public void AnimateOpen(float val)
	{
		RectTransform rt = SelectionFrame.GetComponent<RectTransform>();
		// At val 1 the frame is 250 wide and Items.Count * 32 tall; at val 0 it is 200 wide and
		// zero tall.
		rt.sizeDelta = new Vector2((val * 50) + 200  , val * Items.Count * mHeightPerItem);
	}

	public void AnimateClose(float val)
	{
		RectTransform rt = SelectionFrame.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(((1.0f-val) * 50) + 200  , (1.0f-val) * (Items.Count * mHeightPerItem));

		// The frame fades only in the second half of the close. Alpha (1-val)*2 is 1 at val 0.5
		// and 0 at val 1.
		if(val > 0.5f)
			SelectionFrame.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, (1.0f-val) * 2.0f);
	}

	public void Opened()
	{
		for(int i = 0; i < Items.Count; i++)
		{
			AddListItem(i);
		}
	}

	public void AddListItem(int index)
	{
		GameObject obj1 = Resources.Load("GameEditor/DropDownItem") as GameObject;
		GameObject obj = GameObject.Instantiate(obj1);
		obj.transform.SetParent(SelectionFrame.transform, false);

		RectTransform rt = obj.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(0, mHeightPerItem);
		// Rows stack downward from the frame's anchor, so index 2 sits at y = -64.
		rt.anchoredPosition = new Vector2(0, index * -mHeightPerItem);

		Text item = obj.GetComponentInChildren<Text>();
		item.text = Items[index];

		Button button = obj.GetComponent<Button>();
		// The lambda captures index, so each button closes with its own item, read from Items when
		// clicked.
		button.onClick.AddListener(() =>
		                           {
			Close(Items[index]);
		});

		Buttons.Add(obj);
	}

	public void Close(string selection)
	{
		for(int i = 0; i < Buttons.Count; i++)
		{
			Destroy(Buttons[i]);
		}

		Buttons.Clear();
		mSelection = selection;
		// The choice is written to the receiver at once, before the close tween starts.
		SaveSelection();

		Tween.CreateSequence("open", SelectionFrame, Closed)
			.AddClip(Tween.OnUpdate(AnimateClose, 0.35f))
				.Play();
	}

	public void Closed()
	{
		/// restore ui to previous parent
		if(mActiveParent != null)
		{
			// The frame is moved back under this object only when an active parent was recorded.
			SelectionFrame.transform.SetParent(gameObject.transform, true);
		}

		MainButton.GetComponentInChildren<Text>().text = mSelection;
	}

	private void SaveSelection()
	{
		if(InputReciever == null)
		{
			Logger.Log("Scroll UI Error - No Input reciever", 1, LogTag.Default);
			return;
		}

		DialogController dc = InputReciever.GetComponent<DialogController>();

		// Both a DialogController on the receiver and a non-empty property name are required.
		if(dc == null || InputProperty == string.Empty)
		{
			Logger.Log("Scroll UI Error - No Input property", 1, LogTag.Default);
			return;
		}

		// GetProperty finds a public property by name. SetValue then needs it to be writable and
		// to accept a string.
		PropertyInfo pi = dc.GetType().GetProperty(InputProperty);

		if(pi == null)
		{
			Logger.Log("DropDown Error - Input Property not found", 1, LogTag.Default);
			return;
		}

		pi.SetValue(dc, mSelection, null);
	}
}
