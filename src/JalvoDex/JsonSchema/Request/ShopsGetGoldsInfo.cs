/*
 * Request body holding one birthday string; the response lists gold products.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class ShopsGetGoldsInfo
	{
		public string birthday;
	}
}
