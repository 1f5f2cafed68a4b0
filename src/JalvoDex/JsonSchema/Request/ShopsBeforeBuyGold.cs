/*
 * Request body naming a product_id before a gold purchase is made.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class ShopsBeforeBuyGold
	{
		public string product_id;
	}
}
