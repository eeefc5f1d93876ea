/*
 * A single letter tile for a debug letters grid. SetLetter writes the letter to the child Text and
 * stores it, while SetSize and SetAnchoredPosition place the tile through its RectTransform.
 * MyColor classifies the stored letter against the current level's quote, checking availability,
 * then untried, then phrase membership, so the first match wins.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLetterModuleController : DialogController
{
    private LetterType mLetter;

    public string MyLetter
    {
        get { return mLetter.ToString(); }
    }

    public Color MyColor
    {
        get
        {
            // With no level loaded, every tile reads black.
            if (Game.Instance.CurrentLevel == null)
            {
                return Color.black;
            }

            if (Game.Instance.CurrentLevel.Quote.IsAvailable(mLetter))
            {
                return new Color(0.00f, 0.75f, 0.15f);
            }

            if (Game.Instance.CurrentLevel.Quote.IsUntried(mLetter))
            {
                return new Color(0.95f, 0.60f, 0.00f);
            }

            if (Game.Instance.CurrentLevel.Quote.IsInPhrase(mLetter))
            {
                return new Color(0.20f, 0.40f, 1.00f);
            }

            // Red covers letters that match none of the three checks.
            return new Color(0.90f, 0.00f, 0.05f);
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    // Called when dialog manager pushes dialog onto top.
    public override void Enter()
    {
        base.Enter();

        this.Entered();
    }

    // Called when a dialog exit has started.
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        this.Exited();
    }

    public void SetSize(Vector2 size)
    {
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        rect.sizeDelta = size;
    }

    public void SetAnchoredPosition(Vector2 min, Vector2 max)
    {
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        // Setting both anchors to the same point pins the tile there, with sizeDelta as its full
        // size.
        rect.anchorMin = min;
        rect.anchorMax = max;
    }

    public void SetLetter(LetterType letter)
    {
        var text = this.gameObject.GetComponentInChildren<Text>();
        text.text = letter.ToString();
        // MyLetter and MyColor both read this stored value.
        mLetter = letter;
    }
}
