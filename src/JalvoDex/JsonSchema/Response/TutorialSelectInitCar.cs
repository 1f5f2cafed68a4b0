/*
 * Response reporting only the tutorial_phase integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialSelectInitCar
	{
		public int tutorial_phase;
	}
}
