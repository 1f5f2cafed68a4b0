/*
 * Response carrying only the tutorial_phase integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialRaceEnd
	{
		public int tutorial_phase;
	}
}
