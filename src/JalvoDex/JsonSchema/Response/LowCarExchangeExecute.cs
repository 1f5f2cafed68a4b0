/*
 * Same fields as LowCarExchangeCarLineup's response: counts, limit, medal, exchange items and
 * cars.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class LowCarExchangeExecute
	{
		public int have_cars_num;
		public int have_cars_limit;
		public int medal;
		public int exchange_item_num;
		public Car[] cars;
	}
}
