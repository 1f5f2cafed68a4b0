/*
 * Request body naming one owned item by have_id; the response returns a car.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserPartsDetachParts
	{
		public int have_id;
	}
}
