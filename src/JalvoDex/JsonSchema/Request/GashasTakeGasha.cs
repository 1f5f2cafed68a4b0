/*
 * Request body with a gasha id, a payment number, a take count and a free flag.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class GashasTakeGasha
	{
		public int gasha_id;
		public int payment_no;
		public int take_num;
		public bool free_flag;
	}
}
