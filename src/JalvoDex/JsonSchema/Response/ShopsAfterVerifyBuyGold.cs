/*
 * Response carrying only an integer result code.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class ShopsAfterVerifyBuyGold
	{
		public int result;
	}
}
