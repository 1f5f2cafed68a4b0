/*
 * Request body listing present numbers; the response returns per-present results.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserPresentsReceive
	{
		public int[] present_no;
	}
}
