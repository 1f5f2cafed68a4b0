/*
 * Response holding just the tutorial_phase integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialRookieEnd
	{
		public int tutorial_phase;
	}
}
