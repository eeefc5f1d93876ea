using UnityEngine;

/// <summary>
/// The chapter editor's options for a level thumbnail, opened at the touch: select it (to swap with the next one
/// touched), unassign it from its chapter, copy it to the unassigned levels, or delete it.
/// </summary>
public class LevelThumbnailOptionsController : DialogController
{
	public RectTransform Panel;
	public GameObject UnassignButton;

	private LevelThumbnailController mLevel;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		return true;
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

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	/// <summary>
	/// Sets the options up for a level (a level that is already unassigned cannot be unassigned).
	/// </summary>
	public void SetButtons(LevelThumbnailController level)
	{
		mLevel = level;

		UnassignButton.SetActive(!ChapterEditor.IsUnassigned(level.Id));
	}

	/// <summary>
	/// Puts the options panel at a touch position.
	/// </summary>
	public void SetPanelPosition(Vector2 touchPosition)
	{
		Panel.anchoredPosition = CameraManager.Instance.ConvertPositionFromTouchSpaceToCanvasSpace(touchPosition);
	}

	public void SelectLevel()
	{
		ChapterEditor.HandleLevelThumbnailSelect(mLevel);
		Close();
	}

	public void UnassignLevel()
	{
		ChapterEditor.UnassignLevel(mLevel);
		Close();
	}

	public void CopyLevel()
	{
		ChapterEditor.CopyLevelToUnassigned(mLevel.Data);
		Close();
	}

	public void DeleteLevel()
	{
		ChapterEditor.DestroyLevel(mLevel);
		Close();
	}

	public void Close()
	{
		DialogManager.Instance.Remove("LevelThumbnailOptionsDialog");
	}

	private ChapterEditorController ChapterEditor
	{
		get { return (ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog"); }
	}
}
