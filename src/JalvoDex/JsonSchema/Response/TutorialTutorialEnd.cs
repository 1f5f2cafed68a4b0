/*
 * Response returning only the tutorial_phase integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialTutorialEnd
	{
		public int tutorial_phase;
	}
}
