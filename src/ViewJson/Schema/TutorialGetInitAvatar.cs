namespace ViewJson.Schema
{
	/// <summary>
	/// avatars is null until set; each Avatar pairs an int id with an icon path.
	/// </summary>
	public class TutorialGetInitAvatar {
		public string name;
		public Avatar[] avatars;
		public class Avatar {
			public int avatar_id;
			public string icon_path;
		}
	}
}
