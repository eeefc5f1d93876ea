using UnityEngine;

/// <summary>
/// The base of a title screen object; Game removes it with Exit() once the game has started.
/// </summary>
public class BaseTitleController : MonoBehaviour
{
	/// <summary>
	/// Takes the title screen away.
	/// </summary>
	public virtual void Exit()
	{
		Destroy(gameObject);
	}
}
