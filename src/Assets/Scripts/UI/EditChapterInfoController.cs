/*
 * Dialog that either edits a chapter's details or sets autoplay counts, depending on
 * SetWindowType, which shows the matching field objects and resizes Content. PopulateFields fills
 * the bound properties and pushes starting text into input fields through SetInputField signals.
 * Save dispatches by window type. SaveChapterInfo writes the properties back to the AreaData, then
 * either appends a new area or resizes that chapter's slice of Game.Instance.LevelSequence. It
 * then marks the chapter editor unsaved, points it at the chapter, refreshes it and removes this
 * dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public enum ChapterEditorWindowTypes
{
	ChapterEdit,
	AutoPlayCounts
}

public class EditChapterInfoController : DialogController
{
	public RectTransform			Content;

	public GameObject				ChapterNameObj;
	public GameObject				MapSceneObj;
	public GameObject				EnvironmentSceneObj;
	public GameObject				NumberOfLevelsObj;
	public GameObject				AutoPlayCountObj;

	public Text					Title;

	/// <summary>
	/// Index of the area being edited. A value at or past Areas.Count means a new chapter.
	/// </summary>
	private int					Chapter;
	private AreaData			Area;
	/// <summary>
	/// Level count when editing began, compared on save. Only the AreaData overload of
	/// PopulateFields sets it.
	/// </summary>
	private int					OriginalLevelCount;

	private ChapterEditorWindowTypes mWindowType;

	private List<PhraseTag>     Tags = new List<PhraseTag>();

	/// <summary>
	/// The string keys sent with SetInputField match these property names.
	/// </summary>
	public string ChapterName 			{ get; set; }
	public string ChapterId 			{get; set; }
	public string MapName 				{ get; set; }
	public string EnvironmentScene 		{ get; set; }

	public int LevelCount 				{ get; set; }
	public int AutoPlayCounts 			{ get; set; }

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		Game.Instance.Tutorials.CanvasContainer.gameObject.SetActive(true);
		// Parents the dialog under the tutorial canvas container after activating it. Passing
		// false keeps the dialog's local layout.
		gameObject.transform.SetParent(Game.Instance.Tutorials.CanvasContainer, false);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();


	}

	public void SetWindowType( ChapterEditorWindowTypes type)
	{
		mWindowType = type;

		if(mWindowType == ChapterEditorWindowTypes.AutoPlayCounts)
		{
			SetUpPlayCountsWindow();
		}
		else
		{
			SetUpChapterEditWindow();
		}
	}

	private void SetUpPlayCountsWindow()
	{
		Content.sizeDelta = new Vector2(500, 275);

		ChapterNameObj.SetActive(false);
		MapSceneObj.SetActive(false);
		EnvironmentSceneObj.SetActive(false);
		NumberOfLevelsObj.SetActive(false);
		AutoPlayCountObj.SetActive(true);

		// Resets to 10 each time this window layout is set up.
		AutoPlayCounts = 10;
	}

	private void SetUpChapterEditWindow()
	{
		Content.sizeDelta = new Vector2(500, 600);

		ChapterNameObj.SetActive(true);
		MapSceneObj.SetActive(true);
		EnvironmentSceneObj.SetActive(true);
		NumberOfLevelsObj.SetActive(true);
		AutoPlayCountObj.SetActive(false);
	}

	public override void Enter()
	{
		base.Enter();
		InputManager.Instance.InputSelect();
		Entered();
	}
	
	public override void Entered()
	{
		base.Entered();
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		InputManager.Instance.InputDeselect();
		Exited();
	}

	public void PopulateNumberSliders()
	{

	}

	public void PopulateFields(int i)
	{
		Chapter = i;
		Area = new AreaData();

		// assign an id
		Area.Id = Game.Instance.AssignNewLevelID();
		ChapterId = Area.Id.ToString();

		ChapterName = "Untitled";
		Signal.Send<string, string>(SigType.SetInputField, "ChapterName", "Untitled");

		MapName = "Default";
		Signal.Send<string, string>(SigType.SetInputField, "MapName", "Default");

		// The property takes the new AreaData's Environment, while the input field is sent the
		// literal "Default".
		EnvironmentScene = Area.Environment;
		Signal.Send<string, string>(SigType.SetInputField, "EnvironmentScene", "Default");

		// New chapters default to 20 levels, and no signal is sent for the level count.
		LevelCount = 20;
	}

	public void PopulateFields(int areaIndex, AreaData data)
	{
		Chapter = areaIndex;
		Area = data;
		OriginalLevelCount = data.LevelCount;

		ChapterId = Area.Id.ToString();

		ChapterName = Area.Name;
		Signal.Send<string, string>(SigType.SetInputField, "ChapterName", Area.Name);

		MapName = Area.Map;
		Signal.Send<string, string>(SigType.SetInputField, "MapName", Area.Map);

		EnvironmentScene = Area.Environment;
		Signal.Send<string, string>(SigType.SetInputField, "EnvironmentScene", Area.Environment);

		LevelCount = data.LevelCount;
	}

	private string TagsToString()
	{
		// Joins tags with commas and no trailing comma: three tags give "A,B,C", and an empty list
		// gives "".
		StringBuilder sb = new StringBuilder();

		for(int i = 0; i < Tags.Count; i++)
		{
			sb.Append(Tags[i].ToString());

			if((i + 1) < Tags.Count)
				sb.Append(",");
		}

		return sb.ToString();
	}

	public void SaveAutoPlayCounts()
	{
		AutoPlayerManager.Instance.SetAllPlayCounts(AutoPlayCounts);

		CloseWindow();
	}

	public void SaveChapterInfo()
	{
		Area.Name = ChapterName;
		Area.Map = MapName;
		Area.Environment = EnvironmentScene;
		Area.LevelCount = LevelCount;

		int newChapterIndex = 0;

		/// New chapter
		if( Chapter >= Game.Instance.Areas.Count )
		{
			// A new area goes at the end, and its levels are appended after every existing entry
			// in LevelSequence.
			Game.Instance.Areas.Add(Area);
			newChapterIndex = Game.Instance.Areas.Count - 1;
			AddLevelsToChapter(LevelCount, Game.Instance.LevelSequence.Count);
		}
		else
		{
			newChapterIndex = Chapter;
			
			/// Chapter Exists, check if level count changed
			if( OriginalLevelCount != LevelCount  )	
			{
				/// Chapters vector in progress starts from base 0, so we need to adjust to find correct startlevelindex
				Chapter startLevel = Game.Instance.Progress.Chapters[ Chapter ];
				// This is the index just past the chapter's last level. For example,
				// StartLevelIndex 40 and LevelCount 20 give 60. Growing inserts at 60, and
				// shrinking from 20 to 15 removes indices 55 to 59.
				int fromIndex = startLevel.StartLevelIndex + startLevel.LevelCount;

				if(OriginalLevelCount < LevelCount)
					AddLevelsToChapter( ( LevelCount - OriginalLevelCount ) , fromIndex);
				else if(OriginalLevelCount > LevelCount)
					RemoveLevelsFromChapter( ( OriginalLevelCount - LevelCount ) , fromIndex);
			}
		}

		// The cast requires the dialog registered as ChapterEditorDialog to be a
		// ChapterEditorController.
		ChapterEditorController cec = (ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog");
		cec.Unsaved = true;
		cec.CurrentAreaIndex 		= newChapterIndex;
		cec.RefreshChapterInfo();

		CloseWindow();
	}

	public void Save()
	{
		if(mWindowType == ChapterEditorWindowTypes.AutoPlayCounts)
		{
			SaveAutoPlayCounts();
		}
		else
		{
			SaveChapterInfo();
		}
	}

	private void AddLevelsToChapter(int count , int fromIndex)
	{
		List<long> bin = new List<long>();

		for(int i = 0; i < count; i++)
		{
			bin.Add(-1);
		}

		/// Add new levels to progress
		Game.Instance.LevelSequence.InsertRange(fromIndex, bin);
	}

	private void RemoveLevelsFromChapter(int count, int fromIndex)
	{
		/// Remove levels from progress
		Game.Instance.LevelSequence.RemoveRange(fromIndex - count, count);
	}

	public void CloseWindow()
	{
		DialogManager.Instance.Remove("EditChapterInfoDialog", null);
	}
}
