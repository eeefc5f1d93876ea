/*
 * Runs the theme selection dialog for one pie slice. SetData builds one
 * ThemeSelectModuleController per theme inside fixed containers, fades the title in and staggers
 * the modules' entrances. Tapping a module calls SelectTheme, which records the theme, hands it to
 * the map's progress sequence and runs the end action given to SetData. HideGifts, ShowSelected
 * and FinishSelectTheme all work from mSelectedTheme, so they depend on SelectTheme having run;
 * FinishSelectTheme saves the choice to the server profile and grants the slice reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ThemeSelectionController : DialogController 
{
    public Text Title;
    public RectTransform WheelMarker;
    private int mPie;
	private int mSlice;
    private LifeFocusType mTheme;
    private Action ThemeSelectedAction;
    public GameObject Content;

    public LifeFocusType mSelectedTheme;

    private RectTransform mCardRect;
    private int mSelectetIndex;

	public List<GameObject> Containers = new List<GameObject>();
	
	List<ThemeSelectModuleController> ThemeModules = new List<ThemeSelectModuleController>();
	/// <summary>
	/// Maps each theme to its container index in Containers, so Containers needs at least six
	/// entries.
	/// </summary>
	Dictionary<LifeFocusType, int> Themes = new Dictionary<LifeFocusType, int>();

    Color C;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

		C = Utils.PSDColor(125, 100, 140, 255);
		Title.color = new Color(C.r, C.g, C.b, 0);
		
        return true;
    }

    public void SetData(int pie, int slice, LifeFocusType background, Action endAction)
    {
        ThemeSelectedAction = endAction;
        mPie = pie;
		mSlice = slice;
        mTheme = background;

		// These entries are added, not assigned, so calling SetData a second time on the same
		// instance throws on the repeated keys.
		Themes.Add(LifeFocusType.Knowledge, 0);
		Themes.Add(LifeFocusType.Creativity, 1);
		Themes.Add(LifeFocusType.Nature, 2);
		Themes.Add(LifeFocusType.Wellness, 3);
		Themes.Add(LifeFocusType.Love, 4);
		Themes.Add(LifeFocusType.Spirituality, 5);

		AddThemeModules();

        TweenSequence anim1 = Tween.CreateSequence("fadeTitle", gameObject, null, 0);
        anim1.AddClip(Tween.OnUpdate(FadeInTitle, 0.5f, EaseType.Linear, 0.75f)).Play();

        // Module i starts after (i+1)*0.2 s, e.g. the third module at 0.6 s; there is one module
        // per theme, so Themes.Count matches the length of ThemeModules.
        for (int i = 0; i < Themes.Count; i++)
        {
			ThemeModules[i].SlideEnter(1.0f, (i+1) * 0.2f);
        }

        AudioManager.Instance.PlayCue("Audio/Cues/PiePresentsBuildout", 0, false);
    }

	private void AddThemeModules()
	{
		foreach (KeyValuePair<LifeFocusType, int> kvp in Themes)
		{
			// Each module is parented to the container its theme maps to and is given the dialog's
			// background theme for its title colour.
			ThemeSelectModuleController module = (ThemeSelectModuleController)DialogManager.Instance.AddModule("ThemeSelectModule", this, Containers[kvp.Value]);
			ThemeModules.Add(module);
			module.SetData(kvp.Key, mPie, mTheme);
		}
	}

    public override void Terminate()
    {
        base.Terminate();
    }

	public override void Enter()
	{
		base.Enter();

		Entered();
	}

    public void FadeInTitle(float val)
	{
		Title.color = new Color(C.r, C.g, C.b, val);
	}

	public void FadeOutTitle(float val)
	{
		Title.color = new Color(C.r, C.g, C.b, 1-val);
	}


	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	public override void Entered()
	{
		base.Entered();
	}

	public override void Exited()
	{
		base.Exited();
	}

    public void SelectTheme(LifeFocusType theme)
    {
        mSelectedTheme = theme;
		Game.Instance.CurrentMapManager.ProgressSequence.NewSelectedTheme = theme;

        AudioManager.Instance.PlayCue("Audio/Cues/PiePresentOpen", 0, false);

		// The end action is optional; when it is null the callback is simply skipped.
		if ( ThemeSelectedAction != null )
		{
			ThemeSelectedAction();
		}
    }

	public void HideGifts()
	{
		TweenSequence anim1 = Tween.CreateSequence("fadeTitle", gameObject, null, 0);
		anim1.AddClip(Tween.OnUpdate(FadeOutTitle, 0.5f, EaseType.Linear, 0.5f)).Play();

		for (int i = 0; i < ThemeModules.Count; i++)
		{
			if (ThemeModules[i].mTheme == mSelectedTheme)
			{
				continue;
			}

			// Even indices slide left and odd ones right by 600. Integer division pairs the
			// delays, so indices 0 and 1 start at once, 2 and 3 after 0.1 s, and 4 and 5 after 0.2
			// s.
			float amount = i % 2 == 0 ? -600 : 600;
			ThemeModules[i].SlideExit(amount, 0.5f, (i / 2)  * 0.1f);
		}
	}

	public void ShowSelected()
	{
		for (int i = 0; i < ThemeModules.Count; i++)
		{
			if (ThemeModules[i].mTheme == mSelectedTheme)
			{
				ThemeModules[i].ActivateSelection();
			}
		}
	}

	public void FinishSelectTheme()
	{
		// The key is "pie:slice", e.g. pie 2 and slice 5 give "2:5", and the value is the theme's
		// enum value as an int.
		KeyValuePair<string, int> dataKvp = new KeyValuePair<string, int>( mPie.ToString() + ":" + mSlice.ToString(), (int)mSelectedTheme);
		Dictionary<string, int> dummyData = new Dictionary<string, int>();
		dummyData.Add(dataKvp.Key, dataKvp.Value);
		ServerManager.Instance.PUTUpdateProfile(ProfileResponse.eInclude.PACKS, dummyData, null);

		RewardData reward = Game.Instance.GetRewardForSlice(mPie, mSlice);
		Inventory.GiveBonusReward(reward.Reward.ID, reward.Reward.Quantity, ItemSource.SliceCompletion, string.Empty);
	}

	public void ShowPrize(Action end)
	{
	
	}
}
