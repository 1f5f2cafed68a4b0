/*
 * Response carrying an integer result and an after_request_id string.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class ShopsVerifyBuyItem
	{
		public int result;
		public string after_request_id;
	}
}
