/*
 * Same shape as SalesGetPartsInfo: a coin amount and a parts array.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class SalesSaleParts
	{
		public int coin;
		public Car.PartsSlot.Parts[] parts;
	}
}
