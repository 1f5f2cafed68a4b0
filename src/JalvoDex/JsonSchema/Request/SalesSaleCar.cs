/*
 * Request body listing car have ids; the response returns coin and cars.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class SalesSaleCar
	{
		public int[] car_have_ids;
	}
}
