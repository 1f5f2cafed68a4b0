/*
 * Response holding coin and medal amounts with a cars array.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class SalesGetCarInfo
	{
		public int coin;
		public int medal;
		public Car[] cars;
	}
}
