// Stand-in for the Google Play Games plug-in (not the real SDK): configuring and activating it does nothing; nobody is signed in
// (the achievement and cloud-backup wrappers in stubs/Services say so).
namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames() { return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) {}
		public static void Activate() {}
	}
}
