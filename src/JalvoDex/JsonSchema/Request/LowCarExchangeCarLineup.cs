/*
 * Request body carrying one car_id; the same shape as LowCarExchangeExecute.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class LowCarExchangeCarLineup
	{
		public int car_id;
	}
}
