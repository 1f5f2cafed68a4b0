/*
 * Request body carrying one car_id; the response returns a tutorial_phase.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class TutorialSelectInitCar
	{
		public int car_id;
	}
}
