/*
 * Present count plus entries with a number, object type, name and setumei ids, icon, num and
 * obtained date.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPresentsGetPresentsInfo
	{
		public class Present
		{
			public int present_no;
			public int object_type;
			public string name_id;
			public string setumei_id;
			public string icon_path;
			public int num;
			public string obtained_date;
		}
		
		public int present_num;
		public Present[] presents;
	}
}
