/// <summary>
/// The manager of timed game events, started by Game.Init.  The game defines no events, so it has nothing to load.
/// </summary>
public class GameEventManager
{
	private static GameEventManager _instance;		// The singleton instance.

	/// <summary>
	/// The singleton Game Event Manager.
	/// </summary>
	public static GameEventManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameEventManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Starts the manager: there are no events to load.
	/// </summary>
	public void Initialize()
	{
	}
}
