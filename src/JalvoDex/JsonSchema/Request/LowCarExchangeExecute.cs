/*
 * Request body carrying one car_id; the same shape as LowCarExchangeCarLineup.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class LowCarExchangeExecute
	{
		public int car_id;
	}
}
