/*
 * On start, caps the frame rate at 60, sets up default logging and logs entry.
 */
using UnityEngine;

public class CoreSystems : MonoBehaviour
{
	public CoreSystems()
	{
	}

	private void Start()
	{
		Application.targetFrameRate = 60;
		Logger.Initialize(LogType.Log, LogTag.Default);
		Logger.Log("Entered Game Control...");
	}
	
    private void Update()
    {
    }
}
