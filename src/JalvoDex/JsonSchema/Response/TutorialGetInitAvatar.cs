/*
 * Tutorial phase plus the avatars offered, each with an id and an icon path.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialGetInitAvatar
	{
		public class Avatar
		{
			public int avatar_id;
			public string icon_path;
		}
		public int tutorial_phase;
		public Avatar[] avatars;
	}
}
