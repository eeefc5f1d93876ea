/*
 * Builds the instructions dialog. Initialize pushes the exit button and title off by fixed
 * offsets, collapses the border lines and clears the darken overlay. Enter locks the current level
 * and map manager, slides and fades those pieces back in, and grows the lines; the line tween's
 * finish raises Entered. Exit fades everything out, resumes the map manager at once and unhooks
 * the back button. The level resumes only in Exited, after the darken fade ends. SetData stacks
 * the instruction modules in the scroll content.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class InstructionController : DialogController
{
	public GameObject Darken;
	public GameObject ExitButton;
	public GameObject BorderLines;
	public GameObject ScrollContent;
	public GameObject Title;

	List<string> mInsModules;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		// These offsets, 100 for the button and 170 for the title, match the SlideDown distances
		// in Enter, so both pieces end where the layout placed them.
		MoveBy(ExitButton, new Vector3(0, 100, 0));
		MoveBy(Title, new Vector3(0, 170, 0));
		// Zero x scale hides the lines until Enter scales them back to Vector3.one.
		BorderLines.transform.localScale = new Vector3(0,1,1);
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}
	
	// Called once when the dialog is initially entered,
	// but only after the entered anime has played.
	public override void Enter()
	{
		base.Enter();

		if (Game.Instance.CurrentLevel != null) {
			Game.Instance.CurrentLevel.Lock();
		}

		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Lock();
		}

		SlideDown(ExitButton, 100, 0.5f, null, 0.2f, EaseType.EaseOutQuad);
		Fade(Darken, 0f, 0.9f, 0.5f, null, 0f, EaseType.EaseOutQuad);
		SlideDown(Title, 170, 0.5f, null, 0f, EaseType.EaseOutQuad);

		// Entered is the callback of this scale sequence, so the dialog counts as entered only
		// once the lines reach full width.
		TweenComp lineGrow = Tween.CreateComp("LineGrow");

		//Slide in the lines
		TweenSequence scaleSequence = lineGrow.AddSequence(BorderLines, Entered, 0f);
		scaleSequence.AddClip(Tween.ScaleTo(Vector3.one, 1f, EaseType.EaseOutSine, 0f));
		
		lineGrow.Play();

		Signal.AddListener(SigType.BackButton, HandleBackButton, true);
	}

	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);

		FadeContents(ExitButton, 1, 0f, 0.5f, null);
		// Only this fade carries Exited, so the level's Resume in Exited waits for the overlay to
		// reach zero.
		Fade(Darken, 0.9f, 0.0f, 0.5f, new System.Action(Exited));
		FadeContents(Title, 1, 0f, 0.5f, null);
		FadeContents(BorderLines, 1, 0f, 0.5f, null);
		FadeContents(ScrollContent, 1, 0f, 0.5f, null);

		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Resume();
		}

		// Removing the listener here stops a later back press from calling HandleExit on a closing
		// dialog.
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
	}

	public override void Exited()
	{
		base.Exited();

		if (Game.Instance.CurrentLevel != null) {
			Game.Instance.CurrentLevel.Resume();
		}
	}

	public void HandleExit()
	{
		DialogManager.Instance.Remove("InstructionDialog");
	}

	public void SetData(string priority=null)
	{
		FillContent(priority);
	}

	void FillContent(string priority=null)
	{
		List<string> modules = new List<string>();
		
		float curPos = 0f;

		List<string> tempList = GetModulesList();

		modules.AddRange(tempList);

		// Modules stack downward, each placed at the summed height of those before it. With
		// heights 200 and 300 they sit at y 0 and -200, and the content height becomes 500 + 30.
		for (int i=0; i<modules.Count; i++) {
			INST_ModuleController mod = (INST_ModuleController)DialogManager.Instance.AddModule(modules[i], this, ScrollContent);
				mod.SetPosition(new Vector2(0, -curPos));
			curPos+=mod.Height;
		}
		
		ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, curPos + 30);
	}

	List<string> GetModulesList()
	{
		return new List<string>{
				"INST_BasicModule",
				"INST_StarterModule",
				"INST_BoosterModule",
				"INST_LivesModule",
				"INST_InfLivesModule",
				"INST_ContactUs"
		};
	}

	void HandleBackButton()
	{
		HandleExit();
	}
}
