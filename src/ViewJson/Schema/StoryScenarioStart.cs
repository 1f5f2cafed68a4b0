namespace ViewJson.Schema
{
	/// <summary>
	/// story and playername are strings that stay null until set.
	/// </summary>
	public class StoryScenarioStart {
		public string story;
		public string playername;
	}
}
