/*
 * Lays out one objective module per objective entry, in a row centred on zero, and tints each by
 * the level's theme.
 */
using UnityEngine;

public class PG_DynamicController : DialogController
{
    public GameObject ObjectivesArea;
    public GameObject InfoText;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    // PUBLIC API

    public void SetData(System.Collections.Generic.List<ObjectiveData> objs, LifeFocusType theme, bool shiftUp = false)
    {
        float spacing = 60.0f;
        // Modules sit 2*spacing apart starting at -spacing*(n-1), so three objectives land at
        // -120, 0 and 120, and a single objective at 0.
        float start = -spacing * (objs.Count-1);

        for(int i = 0; i < objs.Count; i++)
        {
            var objDialog = (PG_ObjectiveController)DialogManager.Instance.AddModule("PG_ObjectiveModule", this, ObjectivesArea);
            objDialog.SetData(objs[i], theme);
            // shiftUp raises every module by 15 units.
            objDialog.SetAnchoredPosition(new Vector2(start + spacing*2.0f*i, shiftUp ? 15.0f : 0.0f));
        }
    }


    #region IDialogController implementation
    
    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    #endregion

}
