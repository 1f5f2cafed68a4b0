/*
 * Verify request repeating the purchase data, plus the verify_id, verify_key and request_id that
 * ShopsBuyGold's response returns.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class ShopsVerifyBuyGold
	{
		public string product_id;
		public string transaction_id;
		public string verify_id;
		public string verify_key;
		public string currency;
		public float unit_price;
		
		public string request_id;
	}
}
