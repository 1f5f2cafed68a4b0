/*
 * Response returning one Car object, the same shape as UserPartsAllDetachParts.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPartsDetachParts
	{
		public Car car;
	}
}
