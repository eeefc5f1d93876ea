/*
 * Side menu on the map. When collapsed it shows only tabs; when slid open it hosts one module at a
 * time (map, settings or retention) in ModulePanel, locks the map manager and removes MapHUD, and
 * closing reverses this. mShowing holds the open state, mAnimating stops slides from overlapping,
 * and mLockInputs blocks the back button until a slide ends. EndSlide runs at the end of each open
 * or close slide to clear these flags and run a pending ForceClose callback. Calling
 * RetentionInitialize before Enter makes Enter open straight onto the retention tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class MenuPanelController : DialogController
{
  //====================================
  //Member Variables
  //====================================
  public GameObject Content;
  public GameObject OtherTabs;
  public GameObject FadeObject;
  public List<Image> Highlights;
  public List<Image> InactiveShade;
  public List<Image> TabGradients;
  public GameObject ModulePanel;
  public GameObject Arrow;

  //TAB INDICES:   1-Map, 2-Settings, 3-Retention
  private int mTab = 1;
  private bool mShowing;
  private bool mAnimating;
  private bool mRetention;

  /// <summary>
  /// The only hosted module; it is removed through DialogManager before another one is added.
  /// </summary>
  private DialogController mMenuModule = null;
  private TweenSequence mArrowRotate;
  public Image Gradient;

  private bool mLockInputs;
  /// <summary>
  /// The map focus saved on opening, which is showcased again when the slide button closes the
  /// panel.
  /// </summary>
  private BaseMapMarker mMapFocusMarker;
  private Action mOnOutComplete;

  //====================================
  //API Functions
  //====================================
  public bool Locked { get { return mLockInputs; } }

	public override bool Initialize(string name)
	{
    base.Initialize(name);

    // Content starts 75 units to the left, and Enter slides it right by 75 into place.
    MoveBy(Content, new Vector3(-75, 0.0f, 0.0f));
    Gradient.material = ColorUtils.MenuPanelMaterial();

    //If the user has never seen a retention or has no server time, don't draw
    if (!SaveUtils.RetentionSeenBefore() || !Globals.HasServerTime)
    {
      OtherTabs.gameObject.transform.GetChild(2).gameObject.SetActive(false);
    }

    for (int i = 0; i < TabGradients.Count; i++)
    {
      // Materials are numbered from 1, so gradient 0 gets tab 1.
      TabGradients[i].material = ColorUtils.MenuTabMaterial(i + 1);
    }

    return true;
	}
  public void RetentionInitialize()
  {
    mRetention = true;
  }
	public override void Terminate()
	{

    //If this is a map module, remove all portal illuminators so we don't see things in the garden
    MP_MapController module = mMenuModule as MP_MapController;
    if(module != null)
    {
      module.DestroyPortals();
    }
    
    base.Terminate();
	}

  public override void Enter()
  {
    base.Enter();
    if (!mRetention)
    {
      // HighlightTab(-1) matches no index and enables every shade; shade 0 is then switched off
      // again.
      HighlightTab(-1);
      InactiveShade[0].enabled = false;
      FadeObject.SetActive(false);

      Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-75, 0);
      // Passing Entered as the completion marks the dialog entered after the slide, while the
      // retention path gets Entered from EndSlideToShow instead.
      SlideRight(Content, 75, 0.35f, Entered, 0.5f, EaseType.EaseOutExpo);
    }
    else
    {
      //If we are auto-going to the retention
      SlideToShow(true);
      // The flag is reset so that later Enter calls take the normal path.
      mRetention = false;
    }
  }
  

  public override void Exit(bool terminate)
  {
    Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    SlideLeft(Content, 75, 0.25f, Exited, 0, EaseType.EaseInQuart);

    base.Exit(terminate);
  }

  private void HandleSlideButton()
  {
    // Presses during a slide are dropped, and EndSlide clears the flag.
    if (mAnimating)
      return;

    mAnimating = true;

    if (mShowing)
    {
      SlideToHide();
      // Closing by button unlocks the map and showcases the saved marker, whereas HandleBackButton
      // only unlocks it.
      if(Game.Instance.CurrentMapManager != null)
      {
        Game.Instance.CurrentMapManager.ModalUnlock();
        Game.Instance.CurrentMapManager.ShowcaseMarker(mMapFocusMarker);
      }

    }
    else
      SlideToShow();
  }
  
  private void SlideToShow(bool ret = false)
  {
    mShowing = true;
    mLockInputs = true;

    // The back button closes the panel only while it is open; SlideToHide removes this listener.
    Signal.AddListener(SigType.BackButton, HandleBackButton, true);

    //Pick up the map module if it's not already there (this exists also to create the retention module when triggered from a notification)
    if(mMenuModule == null)
    {
      // A module is created only when none is hosted; TouchButton cases 0 and default leave none,
      // so the map module is used then.
      if(ret)
      {
        mMenuModule = DialogManager.Instance.AddModule("MP_RetentionModule", this, ModulePanel);
        MP_RetentionController retentionModule = mMenuModule as MP_RetentionController;
        if(retentionModule != null)
        {
          retentionModule.PlayRetention = true;
        }
      }
      else
      {
        mMenuModule = DialogManager.Instance.AddModule("MP_MapModule", this, ModulePanel);
        MP_MapController mapModule = mMenuModule as MP_MapController;
        if (mapModule != null)
        {
          mapModule.DrawFriends();
        }
      }
    }

    DialogManager.Instance.Remove("MapHUD");

    //If we are showing from a retention trigger, got to retention
    if (ret)
      mTab = 3;

    //Slide In Everything
    HighlightTab(mTab);
    InactiveShade[0].enabled = true;
    

    Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    // The position is reset before each slide so that every open moves from 0 to 540 and every
    // close from 540 back to 0.
    SlideRight(Content, 540, 0.5f, EndSlideToShow, 0.2f, EaseType.EaseInOutQuint);
    
    OtherTabs.AnimateUIPositionTo(new Vector2(0, 0), 0.35f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.2f);

    FadeObject.SetActive(true);
    Fade(FadeObject, 0.0f, 0.75f, 0.5f);

    //Lock the map manager into map mode
    if(Game.Instance.CurrentMapManager != null)
    {
      Game.Instance.CurrentMapManager.ModalLock();
      mMapFocusMarker = Game.Instance.CurrentMapManager.CurrentFocus;
      Game.Instance.CurrentMapManager.HideShowcaseLevel();
    }

    Arrow.AnimateRotationTo(new Vector3(0, 0, 0), 0.5f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.2f);
  }

  private void SlideToHide()
  {
    mShowing = false;
    mLockInputs = true;

    Signal.RemoveListener(SigType.BackButton, HandleBackButton);

    DialogManager.Instance.Show("MapHUD");

    //Slide Out Everything
    HighlightTab(-1);
    InactiveShade[0].enabled = false;
    

    Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(540, 0);
    // Retention animations are stopped only after the slide-out finishes, followed by the shared
    // end-of-slide cleanup.
    SlideLeft(Content, 540, 0.35f, delegate () {

      //If this is the retention module, do other clean-up after this (canceling animations)
      MP_RetentionController MP_Ret = mMenuModule as MP_RetentionController;
      if (MP_Ret != null)
      {
        MP_Ret.SetupNoAnim();
      }

      EndSlide();
    }, 0, EaseType.EaseInOutQuart);

    OtherTabs.AnimateUIPositionTo(new Vector2(-60, 0), 0.35f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.0f);

    Fade(FadeObject, 0.75f, 0.0f, 0.5f);

    
    Arrow.AnimateRotationTo(new Vector3(0, 180, 0), 0.5f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.0f);
  }

  private void EndSlideToShow()
  {
    //do anything that needs to happen after slides here
    
    MP_RetentionController MP_Ret = mMenuModule as MP_RetentionController;
    if (MP_Ret != null)
    {
      MP_Ret.EnteredComplete();

    }
    else
    {
      MP_SettingsController MP_Sett = mMenuModule as MP_SettingsController;
      if(MP_Sett != null)
      {
        MP_Sett.RefreshDeviceID();
      }
      else
      {
        
        MP_MapController MP_Map = mMenuModule as MP_MapController;
        if(MP_Map != null)
        {
          MP_Map.DrawFriends();
        }

      }
    }
    
    EndSlide();
    Entered();
  }

  private void EndSlide()
  {
    // The fade overlay stays active only while the panel is open. The callback is cleared after it
    // runs, so it fires once.
    FadeObject.SetActive(mShowing);
    mAnimating = false;
    mLockInputs = false;

    if (mOnOutComplete != null)
      mOnOutComplete();

    mOnOutComplete = null;
  }

  public void TouchButton(int index)
  {
    // Tapping the current tab toggles the panel, and any other tab swaps the hosted module.
    if(index == mTab)
    {
      HandleSlideButton();
    }
    else
    {
      HighlightTab(index);
      mTab = index;

      //Hide the previous module
      if (mMenuModule != null)
      {
        // The previous module is always removed first, even for index 0 or an unknown index, which
        // add nothing.
        DialogManager.Instance.RemoveModule(mMenuModule, this);
        mMenuModule = null;
      }

      switch (index)
      {
        case 0:
          HandleSlideButton();

          //if we are expanding that tab again, refresh the map one
          if (mShowing)
          {
            // If the toggle opened the panel, the map module was created, so the map tab is
            // highlighted even though mTab is now 0.
            HighlightTab(1);
          }
          break;
        case 1:
          mMenuModule = DialogManager.Instance.AddModule("MP_MapModule", this, ModulePanel);
          MP_MapController map = mMenuModule as MP_MapController;
          if (map != null)
          {
            map.DrawFriends();
          }
          break;
        case 2:
          mMenuModule = DialogManager.Instance.AddModule("MP_SettingsModule", this, ModulePanel);
          break;
        case 3:
          mMenuModule = DialogManager.Instance.AddModule("MP_RetentionModule", this, ModulePanel);
          MP_RetentionController ret = mMenuModule as MP_RetentionController;
          if (ret != null)
            ret.SetupNoAnim();
          break;

        default:
          HandleSlideButton();
          break;
      }
    }
  }

  public void ExtendButton()
  {
    // Presses are ignored until the dialog has finished entering.
    if (!IsEntered)
      return;

    HandleSlideButton();
  }
  
  private void HighlightTab(int index)
  {
    for(int i = 0; i < InactiveShade.Count; i++)
    {
      if(i == index)
      {
        InactiveShade[i].enabled = false;
      }
      else
      {
        InactiveShade[i].enabled = true;
      }

    }
  }

  public void ForceClose(Action onComplete = null)
  {
    // Only an open panel is closed; when it is already closed, onComplete is never called. The
    // callback runs from EndSlide when the slide-out ends.
    if (mShowing)
    {
      SlideToHide();
      mOnOutComplete = onComplete;
    }
  }

  //If we are doing EXIT ONE's blocking popup
  private void HandleBackButton()
  {
    // Ignored while a slide is in progress.
    if (!mLockInputs)
    {
      SlideToHide();

      if (Game.Instance.CurrentMapManager != null)
        Game.Instance.CurrentMapManager.ModalUnlock();


      
    }
  }
}
