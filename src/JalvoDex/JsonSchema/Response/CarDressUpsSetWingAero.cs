/*
 * Response holding separate wing and aero indexes, while the dress-up request sends one
 * wing_aero_index.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class CarDressUpsSetWingAero
	{
		public int wing_index;
		public int aero_index;
	}
}
