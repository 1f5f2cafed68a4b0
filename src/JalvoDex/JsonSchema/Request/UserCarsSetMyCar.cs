/*
 * Request body naming one owned car by have_id; the response returns a mycar object.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserCarsSetMyCar
	{
		public int have_id;
	}
}
