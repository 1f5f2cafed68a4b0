/*
 * Request body carrying one gasha_id, the same shape as GashasGetGashaInfo.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class GashasGetObjectsRateInfo
	{
		public int gasha_id;
	}
}
