namespace ViewJson.Schema
{
	/// <summary>
	/// Both fields are strings that stay null, not empty, until set.
	/// </summary>
	public class ContactUs {
		public string name;
		public string player_id;
	}
}
