/// <summary>
/// The local notifications; the value is also the notification id (the extra come-back notifications take ids 8 and up).
/// </summary>
public enum NotificationType
{
	Default,
	LivesFull,
	NextLife,
	InfLives15Min,
	InfLives30Min,
	InfLives1Hour,
	InfLives2Hour,
	ComeBack
}
