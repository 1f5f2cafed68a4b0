/*
 * Same fields as GashasTakeGasha, except that it has no free_flag.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class GashasTakeGoldGasha2
	{
		public int gasha_id;
		public int payment_no;
		public int take_num;
	}
}
