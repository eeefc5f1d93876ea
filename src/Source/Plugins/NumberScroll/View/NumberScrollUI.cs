/*
 * Drag-to-adjust integer picker. Pressing the button shows a viewer, and while the button is held,
 * horizontal drag changes the value in steps that grow with drag distance; releasing commits the
 * value. Start hosts a NumberScrollModule under the enclosing dialog, finds its parts by child
 * index, wires pointer down and up, sizes the drag ticks and loads the default. Every commit goes
 * through SaveAmount, which updates both labels and writes the value by reflection into the
 * InputProperty of the receiver's DialogController. SetDefault and SetPropertyAmount read such a
 * property back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Reflection;


public class NumberScrollUI : MonoBehaviour {

    //====================================
    //Member Variables
    //====================================

	public int MinAmount;
	public int MaxAmount;
	public int MinDecimalPlace;
	public int DefaultValue;
	public GameObject InputReciever;
	/// <summary>
	/// Name of an int property looked up by reflection on a DialogController; values read from it
	/// are cast to int.
	/// </summary>
	public string InputProperty;

	GameObject NumberScrollMaster;
	GameObject Viewer;
	GameObject ViewerText;
	GameObject ButtonObject;
	GameObject AmountObject;

    private int Amount;
	private bool Selected;
	private int StartAmount;
	private int NewAmount;

	private float ScreenDist;
	private float TickDist;

	/// <summary>
	/// Step sizes 10^(MinDecimalPlace-1) up to 10^(MinDecimalPlace+2), used for each successive
	/// band of ten drag ticks.
	/// </summary>
	private int Level1;
	private int Level2;
	private int Level3;
	private int Level4;

    void Start () {

		//Add controller and panel
		DialogController boardScoring = Utils.FindMyDialogController(gameObject);
		if (boardScoring == null)
		{
			Logger.Log("This number scroll UI does not have a parent with Dialog Controller.", (int)LogLevel.Info, LogTag.Default);
			return;
		}
		NumberScrollController nsc = (NumberScrollController)DialogManager.Instance.AddModule("NumberScrollModule", boardScoring, gameObject);
		if (nsc == null)	// the precondition failed
			return;
		
		NumberScrollMaster = nsc.gameObject;
		// Parts are found by fixed child positions: viewer at 0 with its text at child 1, button
		// at 1 with its amount label at child 0.
		Viewer = NumberScrollMaster.transform.GetChild(0).gameObject;
		ViewerText = Viewer.transform.GetChild(1).gameObject;
		ButtonObject = NumberScrollMaster.transform.GetChild(1).gameObject;
		AmountObject = ButtonObject.transform.GetChild(0).gameObject;

		//Debug Setup
		if (AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode) {
			RectTransform vRect = Viewer.GetComponent<RectTransform>();
			vRect.anchoredPosition = new Vector3 (0, -50, 0);
		}

		//Touch Events
		EventTrigger tButton = ButtonObject.GetComponent<EventTrigger>();

		EventTrigger.Entry actionDown = new EventTrigger.Entry();
		actionDown.eventID = EventTriggerType.PointerDown;
		actionDown.callback.AddListener((eventData) => { Select(); });
		tButton.triggers.Add(actionDown);

		EventTrigger.Entry actionUp = new EventTrigger.Entry();
		actionUp.eventID = EventTriggerType.PointerUp;
		actionUp.callback.AddListener((eventData) => { Deselect(); });
		tButton.triggers.Add(actionUp);

		Viewer.SetActive (false);

        CalculateTickDist();
		// SetDefault only fills NewAmount, and SaveAmount commits it to Amount, the labels and the
		// receiver.
		SetDefault();
	    SaveAmount();
	}

	void Update () {
	    if (Selected) {
	        AdjustAmount();
	    }
	}

    public void UpdateAmountToValue(int count) {
	    NewAmount = count;
	    SaveAmount();
	}

	public void SetDefault() {

		NewAmount = DefaultValue;

		if (InputReciever == null) {
			Logger.Log ("Scroll UI Error - No Input reciever", (int)LogLevel.Error, LogTag.Default);
			return;
		}

		DialogController dc = InputReciever.GetComponent<DialogController> ();

		if (dc == null || InputProperty == string.Empty) {
			Logger.Log ("Scroll UI Error - No Input property", (int)LogLevel.Error, LogTag.Default);
			return;

		}

		Logger.Log ("Setting Default Amount for " + InputProperty, (int)LogLevel.Debug, LogTag.Default);

		PropertyInfo PI = dc.GetType ().GetProperty (InputProperty);
		if (PI == null) {
			Logger.Log ("Property is null", (int)LogLevel.Debug, LogTag.Default);
			return;
		}

		NewAmount = (int)PI.GetValue (dc, null);
		Logger.Log ("New Value for " + InputProperty + " = " + NewAmount, (int)LogLevel.Info, LogTag.Default);

	}

	//API FUNCTIONS
	public void Select() {
        Viewer.SetActive(true);
		// Each frame recomputes the value from StartAmount plus the whole drag, so the value
		// follows the drag offset instead of accumulating.
		StartAmount = Amount;
	    Selected = true;
    }
    public void Deselect() {
        Viewer.SetActive(false);
	    // Releasing the button commits whatever the drag produced.
	    SaveAmount();
	    Selected = false;
    }
    public void SetPropertyAmount(UnityEngine.Object obj) {
		   
		Logger.Log ("Setting Property Amount for " + InputProperty, (int)LogLevel.Debug, LogTag.Default);

		PropertyInfo PI = obj.GetType ().GetProperty (InputProperty);
		if (PI == null) {
			Logger.Log ("Input Property " + InputProperty + " Not Found!", (int)LogLevel.Info, LogTag.Default);
			return;
		}

		NewAmount = (int)PI.GetValue (obj, null);
		Logger.Log ("New Value for " + InputProperty + " = " + NewAmount, (int)LogLevel.Info, LogTag.Default);
		SaveAmount();

    }


    //PRIVATE FUNCTIONS

	private void AdjustAmount() {
	    
        //Get the ticks and calculate how much we are changing the value
        float drag = InputManager.Instance.Drag.x;
		// Both operands are truncated to int before dividing, and the division truncates toward
		// zero. For example, a drag of -130 with TickDist 12.5 gives -130 / 12 = -10 ticks, which
		// is a negative change of 10 ticks.
		int ticks = (int)drag / (int)TickDist;
	    int realTicks = Mathf.Abs(ticks);
        bool neg = (ticks < 0);

        // Every ten ticks the step size moves up one band, up to the fourth band, which has no
        // upper limit.
        if (realTicks < 10) {
            CalcNewAmount(realTicks, neg, Level1, 0);
        } else if (realTicks < 20) {
            CalcNewAmount(realTicks, neg, Level2, 1);
        } else if (realTicks < 30) {
            CalcNewAmount(realTicks, neg, Level3, 2);
        } else {
            CalcNewAmount(realTicks, neg, Level4, 3);
        }

        ViewerText.GetComponent<Text>().text = NewAmount.ToString();

    }

    private void CalcNewAmount(int ticks, bool neg, int power, int level) {

        if (power == 1) {
            NewAmount = StartAmount + (ticks * (neg ? -1 : 1));
        } else {
            // Example with MinDecimalPlace 1 (Level2 = 10): 15 ticks right is band 1, giving 10 +
            // (15 - 10) * 10 = 60 added to StartAmount. At exactly 10 ticks the result is 10, so
            // the bands join without a jump.
            NewAmount = StartAmount + ((power + (ticks - (10 * level)) * power) * (neg ? -1 : 1));
        }

        // The result is clamped into [MinAmount, MaxAmount].
        if (NewAmount < MinAmount) {
            NewAmount = MinAmount;
        } else if(NewAmount > MaxAmount){
            NewAmount = MaxAmount;
        }
    }

    private void CalculateTickDist() {

        // Mathf.Pow returns a float that is truncated here. With MinDecimalPlace 0, Level1 is
        // (int)0.1 = 0, so the first band adds nothing.
        Level1 = (int)Mathf.Pow(10, (MinDecimalPlace - 1));
        Level2 = (int)Mathf.Pow(10, MinDecimalPlace);
		Level3 = (int) Mathf.Pow (10, (MinDecimalPlace + 1));
		Level4 = (int) Mathf.Pow (10, (MinDecimalPlace + 2));

		int maxDigits = (MaxAmount < 10 ? 1 : (MaxAmount < 100 ? 2 : (MaxAmount < 1000 ? 3 : 4)));
	    // Example: MaxAmount 250 has 3 digits, and with MinDecimalPlace 1 that gives 40 ticks
	    // across half the screen width. A result of 0 falls back to 10 ticks.
	    int numTicks = (maxDigits - MinDecimalPlace) * 20;
	    numTicks = (numTicks == 0 ? 10 : numTicks);
        ScreenDist = Screen.width / 2;
        TickDist = ScreenDist / numTicks;
    }

	private void SaveAmount() {

		// Amount changes even when the early return below is taken before Start has found the
		// child objects.
		Amount = NewAmount;
		
	    if (AmountObject == null) {
	        return;
	    }

	    AmountObject.GetComponent<Text>().text = Amount.ToString();
        // This UI's own GameObject also needs a Text component, which mirrors the value.
        gameObject.GetComponent<Text>().text = Amount.ToString();

	    if (InputReciever == null) {
	        Logger.Log("Scroll UI Error - No Input reciever", (int)LogLevel.Error, LogTag.Default);
	        return;
	    }

	    DialogController dc = InputReciever.GetComponent<DialogController>();

	    if (dc == null || InputProperty == string.Empty) {
	        Logger.Log("Scroll UI Error - No Input property", (int)LogLevel.Error, LogTag.Default);
	        return;
		
	    }

	    PropertyInfo PI = dc.GetType().GetProperty(InputProperty);

		if (PI == null) {
			Logger.Log("Scroll UI Error - Input Property not found", (int)LogLevel.Error, LogTag.Default);
			return;
		}

	    PI.SetValue(dc, Amount, null);

	}

}
