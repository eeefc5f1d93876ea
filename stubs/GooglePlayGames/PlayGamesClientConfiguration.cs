// Stand-in for Google Play Games for Unity (GooglePlayGames.BasicApi): the client configuration and its builder.
namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		private PlayGamesClientConfiguration(bool enableSavedGames)
		{
			IsEnablingSavedGames = enableSavedGames;
		}

		public bool IsEnablingSavedGames { get; private set; }

		public class Builder
		{
			private bool mEnableSavedGames;

			public Builder EnableSavedGames()
			{
				mEnableSavedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(mEnableSavedGames);
			}
		}
	}
}
