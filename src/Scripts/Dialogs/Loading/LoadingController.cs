/*
 * Base for loading dialogs that own a fill bar. The bar starts empty, and Progress writes the fill
 * only while the dialog is entered and not exiting, resetting it to 0 otherwise. SetText does
 * nothing unless overridden.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LoadingController : DialogController
{
    public Image LoadingBar;
    public LoadingController()
    {

    }
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        LoadingBar.fillAmount = 0.0f;
        return true;
    }
    public override void Enter()
    {
        base.Enter();
    }
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
    }
    public virtual void Progress(float f)
    {
        if (IsEntered && !IsExiting)
        {
            LoadingBar.fillAmount = f;
        }
        else
        {
            LoadingBar.fillAmount = 0f;
        }
    }
    public virtual void SetText(string i_title)
    {

    }
}
