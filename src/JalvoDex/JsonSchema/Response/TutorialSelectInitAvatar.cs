/*
 * Response whose only field is the tutorial_phase integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialSelectInitAvatar
	{
		public int tutorial_phase;
	}
}
