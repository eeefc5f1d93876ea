/*
 * A pre-game objective entry showing the objective's icon and required amount in the theme's
 * button colour; its parent places it through SetAnchoredPosition.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PG_ObjectiveController : DialogController
{
    public Image ObjImage;
    public Text Amount;
    
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return true;
    }

    // PUBLIC API

    public void SetData(ObjectiveData obj, LifeFocusType theme)
    {
        ObjImage.sprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForObjectiveType(obj.Type));
        // An amount of zero is shown as "ALL" rather than "0".
        if(obj.Amount == 0)
        {
            Amount.text = "ALL";
        }
        else
        {
            Amount.text = obj.Amount.ToString();
        }

        // The amount text takes the theme's button colour, so every entry in one pre-game dialog
        // matches.
        Amount.color = ColorUtils.LifeFocusButtonColor(theme);

    }

    public void SetAnchoredPosition(Vector2 pos)
    {
        var rect = gameObject.GetComponent<RectTransform>();
        rect.anchoredPosition = pos;
    }

    public override void Terminate()
    {
        base.Terminate();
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
