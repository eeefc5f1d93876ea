/// <summary>
/// The categories the TelemetryManager queues its events under; each analytics handle reads the lists it sends.
/// </summary>
public enum TelemetryType
{
	Move,
	Match,
	Guess,
	LevelFail,
	LevelSuccess,
	UsePowerup,
	GamePause,
	RMT,
	SpendGems,
	GainedGems,
	GainedReward,
	BrowseGemStore,
	BrowseGemItem,
	FirstPlay,
	FirstLaunchDate,
	SocialLogin,
	ShareQuote,
	FavoriteQuote,
	ViewQuoteBrowser,
	RewardTrack,
	DevBuild,
	AllowNotifications,
	NotificationOpened,
	UseGuess,
	CollectColorLetter,
	CollectLetterItem
}
