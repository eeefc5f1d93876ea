using UnityEngine;
using UnityEngine.UI;

public class QuoteCardLineModuleController : DialogController 
{
	public Text Line;
	public RectTransform Rect;

	public float Height
	{
		get { return 40; }
	}
	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		return true;
	}

	/// <summary>
	/// Terminate this dialog
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog state
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		Entered();
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}

	public void SetUp(string s, float pos)
	{
		Line.text = s;
		Rect.anchoredPosition = new Vector2(0,-pos);
	}

}
