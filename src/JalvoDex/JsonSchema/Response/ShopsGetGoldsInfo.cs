/*
 * Lists gold products with their gold amount, jpy price, buy flag and icon, plus a monthly limit
 * and a payment integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class ShopsGetGoldsInfo
	{
		public class Gold
		{
			public string product_id;
			public int gold;
			public int jpy;
			public bool can_buy;
			public string icon_path;
		}
		
		public Gold[] golds;
		public int monthly_limit;
		public int payment;
	}
}
