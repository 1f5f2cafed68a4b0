/*
 * Response holding a coin amount and a cars array, without a medal amount.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class SalesSaleCar
	{
		public int coin;
		public Car[] cars;
	}
}
