/*
 * Gasha points, coin and Result entries keyed by present_no, where a result of 0 equals
 * RESULT.SUCCESS.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPresentsReceive
	{
		public class Result
		{
			public int present_no;
			public int result;
			public enum RESULT { SUCCESS = 0 }
		}
	
		public int gasha_point;
		public int coin;
		public Result[] results;
	}
}
