/*
 * Received entries like the presents list, but with no present_no and an extra received_date
 * string.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPresentsGetReceivedInfo
	{
		public class Receive
		{
			public int object_type;
			public string name_id;
			public string setumei_id;
			public string icon_path;
			public int num;
			public string obtained_date;
			public string received_date;
		}
		
		public Receive[] receives;
	}
}
