/*
 * Power-up response: status, coin, parts cost, kyoka_do amounts, a parts array and mycar, plus the
 * same campaign dictionary as UserPartsGetAllParts.
 */
using System;
using System.Collections.Generic;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPartsPowerUp
	{
		public int status;
	
		public int coin;
		public int parts_cost;
		public int kyoka_do;
		public int bonus_kyoka_do;
		public int campaign_kyoka_do;
		public Car.PartsSlot.Parts[] parts;
		public Car mycar;

		public Dictionary<string, System.Object> parts_power_up_campaign;
	}
}
