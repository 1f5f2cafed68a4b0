/*
 * Response to the combined dress-up request, returning only an array of color ids.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class CarDressUpsSetDressUp
	{
		public int[] color_ids;
	}
}
