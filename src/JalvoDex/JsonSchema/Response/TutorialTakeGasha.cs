/*
 * Response carrying the tutorial_phase integer and nothing else.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialTakeGasha
	{
		public int tutorial_phase;
	}
}
