/*
 * Response returning an array of Car objects.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
    [Serializable]
	public class UserPartsMaxTuningParts
    {
		public Car[] cars;
	}
}
