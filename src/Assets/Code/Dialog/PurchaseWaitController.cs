using UnityEngine;

/// <summary>
/// Dialog with no animation. Enter and Exit finish at once by calling Entered and Exited
/// themselves.
/// </summary>
public class PurchaseWaitController : DialogController 
{
	public GameObject Darken;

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

}
