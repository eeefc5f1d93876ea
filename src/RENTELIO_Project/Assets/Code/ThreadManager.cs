/// <summary>
/// The manager of the game's own threads.  GameControl updates it every frame and has it kill every thread when the
/// game shuts down.  The game starts no thread through it (the JobQueue keeps and ends its own worker threads), so it
/// has no thread to update or kill.
/// </summary>
public class ThreadManager
{
	private static ThreadManager _instance;		// The singleton instance.

	/// <summary>
	/// The singleton Thread Manager.
	/// </summary>
	public static ThreadManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ThreadManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Updates the managed threads: there are none.
	/// </summary>
	public void Update()
	{
	}

	/// <summary>
	/// Kills the managed threads: there are none.
	/// </summary>
	public void KillAllThreads()
	{
	}
}
