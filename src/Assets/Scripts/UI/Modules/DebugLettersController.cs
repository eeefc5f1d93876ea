using System.Collections.Generic;
using UnityEngine;

public class DebugLettersController : DialogController
{
    public GameObject LettersContainer;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        LoadLetters();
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

    // fill up the container with a grid of letter goodness
    private void LoadLetters()
    {
        // Needs a loaded level at Initialize, since it reads CurrentLevel's quote.
        List<LetterType> letters = Game.Instance.CurrentLevel.Quote.GetPlayableLetters();

        for (int i = 0; i < letters.Count; i++)
        {
            DebugLetterModuleController letter = (DebugLetterModuleController)DialogManager.Instance.AddModule("DebugLetterModule", this, LettersContainer);

            // 7 columns stepping 0.12 from 0.10; rows step 0.22 down from 0.85. For example, i = 8
            // is column 1, row 1, giving x 0.22 and y 0.63.
            float x = (i % 7) * 0.12f + 0.10f;
            float y = 1f - ((i / 7) * 0.22f + 0.15f);

            letter.SetAnchoredPosition(new Vector2(x, y), new Vector2(x, y));
            letter.SetSize(new Vector2(30, 30));
            letter.SetLetter(letters[i]);
        }
    }
}
