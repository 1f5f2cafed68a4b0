/*
 * Result, error code and message, gold amounts with jpy, and an after_request_id string.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class ShopsVerifyBuyGold
	{
		public int result;
		
		public int error_code;
		public string message;
		
		public int gold;
		public int buy_gold;
		public int buy_jpy;

		public string after_request_id;
	}
}
