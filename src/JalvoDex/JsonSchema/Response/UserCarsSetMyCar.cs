/*
 * Response returning one Car in the mycar field.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserCarsSetMyCar
	{
		public Car mycar;
	}
}
