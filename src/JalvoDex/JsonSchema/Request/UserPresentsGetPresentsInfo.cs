/*
 * Request body carrying one integer category for the presents list.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserPresentsGetPresentsInfo
	{
		public int category;
	}
}
