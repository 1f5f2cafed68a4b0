/*
 * Response carrying a single request_id string.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class ShopsBuyItem
	{
		public string request_id;
	}
}
