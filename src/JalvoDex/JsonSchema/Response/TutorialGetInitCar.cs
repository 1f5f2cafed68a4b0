/*
 * Tutorial phase plus an array of Car.Common entries.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class TutorialGetInitCar
	{
		public int tutorial_phase;
		public Car.Common[] cars;
	}
}
