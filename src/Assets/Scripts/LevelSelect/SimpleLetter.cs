/*
 * A BaseLetter that starts hidden and, when Showcase runs, shows its text upper-cased in opaque
 * white. SetActive only toggles LetterObj, and SetColor only tints the text mesh.
 */
using UnityEngine;

public class SimpleLetter : BaseLetter
{

    #region Members
    private bool mPlay = false;
    private float mDelay;
    private float mRevealTime;
    private float mRevealTicker;
	
    private bool mHide;
    private System.Action mShowHideAction;
    #endregion

    #region Public
    /// <summary>
    /// Runs the base setup first, then keeps the letter hidden until SetActive or Showcase turns
    /// LetterObj on.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        Visible = false;

        mPlay = false;

        // make sure the letter gameobject is off when we queue it up.
        LetterObj.SetActive(false);

        // reveal time defaults
        mRevealTime = 2f;
        mDelay = 2f;
        // sets the resource tag to 
        ResourceTag = "SimpleLetter";
    }

    public override void UpdateLetter()
    {
    }
    
    public override void SetColor(Color c)
    {
        LetterMesh.color = c;
    }
    
    public override void SetActive(bool visible)
    {
        LetterObj.SetActive(visible);
    }
    
    public void Showcase()
    {
        LetterObj.SetActive(true);
        LetterMesh.text = LetterMesh.text.ToUpper();
        LetterMesh.color = new Color(1f, 1f, 1f, 1f);
        Visible = true;
    }
    #endregion
}
