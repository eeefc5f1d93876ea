/// <summary>
/// The share buttons of the quote browser, in the order they are laid out; a direct share passes the name as the platform.
/// </summary>
public enum ShareButtonType
{
	Facebook,
	Twitter,
	Instagram,
	Pinterest,
	Other,
	Android
}
