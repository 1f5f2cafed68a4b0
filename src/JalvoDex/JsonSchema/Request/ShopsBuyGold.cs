/*
 * Purchase request carrying product and transaction ids, two receipt strings, a currency code and
 * a float unit price.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class ShopsBuyGold
	{
		public string product_id;
		public string transaction_id;
		public string receipt_data;
		public string receipt_data2;
		public string currency;
		public float unit_price;
	}
}
