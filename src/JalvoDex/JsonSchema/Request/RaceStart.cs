/*
 * Request naming a race_id, as given in RaceReady, plus a broken-ghost-data flag.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class RaceStart
	{
		public string race_id;
		public bool broken_ghost_data;
	}
}
