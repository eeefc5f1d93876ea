/// <summary>
/// The social platform a login or a share went to; SocialShare reads it from the share activity's name.
/// </summary>
public enum SocialPlatform
{
	Unknown,
	Facebook,
	Twitter,
	Pinterest,
	Instagram,
	Other
}
