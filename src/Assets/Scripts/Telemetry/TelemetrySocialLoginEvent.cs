/// <summary>
/// The player tried to log in to a social platform, from where, and whether it worked.
/// </summary>
[System.Serializable]
public class TelemetrySocialLoginEvent : TelemetryEvent
{
	public SocialPlatform Platform;
	public bool Success;
	public string Path;

	public TelemetrySocialLoginEvent (SocialPlatform platform, bool success, string path)
	{
		TelemetryCategory = TelemetryType.SocialLogin;
		Platform = platform;
		Success = success;
		Path = path;
	}
}
