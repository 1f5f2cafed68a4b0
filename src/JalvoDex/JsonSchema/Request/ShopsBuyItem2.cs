/*
 * Request body pairing a payment number with a shop item pack id.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class ShopsBuyItem2
	{
		public int payment_no;
		public int shop_item_pack_id;		
	}
}
