/*
 * Request body carrying a single request_id string for the after-verify step.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class ShopsAfterVerifyBuyGold
	{
		public string request_id;
	}
}
