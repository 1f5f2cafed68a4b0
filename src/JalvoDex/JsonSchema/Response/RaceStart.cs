/*
 * Response carrying an integer status and the gasoline value.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class RaceStart
	{
		public int status;
		public int gasoline;
	}
}
