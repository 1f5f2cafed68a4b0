/*
 * Response returning the verify_id, verify_key and request_id that ShopsVerifyBuyGold's request
 * carries.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class ShopsBuyGold
	{
		public string verify_id;
		public string verify_key;
		public string request_id;		
	}
}
