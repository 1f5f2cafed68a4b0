/*
 * Response returning one Car object, as UserPartsDetachParts does.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPartsAllDetachParts
	{
		public Car car;
	}
}
