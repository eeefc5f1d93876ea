/// <summary>
/// The platform core that GameControl starts, updates each frame and shuts down.  The game runs on the engine alone,
/// with no native platform layer, so the core has nothing to set up, update or release; it only knows whether it is up.
/// </summary>
public static class PlatformCore
{
	private static bool mInitialized;		// Whether the core is up.

	/// <summary>
	/// Starts the core.
	/// </summary>
	/// <returns>true, once the core is up.</returns>
	public static bool InitializeCore()
	{
		mInitialized = true;
		return mInitialized;
	}

	/// <summary>
	/// Updates the core once a frame: there is nothing to update.
	/// </summary>
	public static void UpdateCore()
	{
	}

	/// <summary>
	/// Shuts the core down.
	/// </summary>
	public static void ShutdownCore()
	{
		mInitialized = false;
	}
}
