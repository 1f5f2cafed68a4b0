/*
 * Response holding a coin amount and an array of Car.PartsSlot.Parts entries.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class SalesGetPartsInfo
	{
		public int coin;
		public Car.PartsSlot.Parts[] parts;
	}
}
