/*
 * Response returning an array of Car objects rather than one car.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPartsAttachParts
	{
		public Car[] cars;
	}
}
