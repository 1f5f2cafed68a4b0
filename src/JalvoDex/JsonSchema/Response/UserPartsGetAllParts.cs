/*
 * Coin, parts cost and an owned parts array, plus a loosely typed campaign dictionary keyed by
 * string.
 */
using System;
using System.Collections.Generic;

namespace JalvoDex.JsonSchema.Response
{
    [Serializable]
	public class UserPartsGetAllParts
	{
		public int coin;
		public int parts_cost;
		public Car.PartsSlot.Parts[] parts;

		public Dictionary<string, System.Object> parts_power_up_campaign;
	}
}
