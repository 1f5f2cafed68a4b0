/*
 * Like the lineup response, but without the have-car count and limit.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class LowCarExchangeInfo
	{
		public int medal;
		public int exchange_item_num;
		public Car[] cars;
	}
}
