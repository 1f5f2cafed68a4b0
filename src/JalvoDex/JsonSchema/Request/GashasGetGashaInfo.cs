/*
 * Request body naming a single gasha by its integer gasha_id.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class GashasGetGashaInfo
	{
		public int gasha_id;
	}
}
