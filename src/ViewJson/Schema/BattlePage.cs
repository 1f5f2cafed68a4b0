namespace ViewJson.Schema
{
	/// <summary>
	/// profile is null until assigned; nothing here creates a ProfileHeader.
	/// </summary>
	public class BattlePage {
		public ProfileHeader profile;
	}
}
