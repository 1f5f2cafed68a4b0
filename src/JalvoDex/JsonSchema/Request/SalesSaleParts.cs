/*
 * Request body listing parts have ids; the response returns coin and parts.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class SalesSaleParts
	{
		public int[] parts_have_ids;
	}
}
