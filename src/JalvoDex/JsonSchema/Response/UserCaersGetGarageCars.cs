/*
 * Garage view: car and parts counts with their limits, a cars array, a car box flag and an
 * optional campaign dictionary.
 */
using System;
using System.Collections.Generic;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserCaersGetGarageCars
	{
		public int have_cars_num;
		public int have_cars_limit;
		public int have_parts_num;
		public int have_parts_limit;
		public Car[] cars;
		public bool car_box_available;
		
		/// <summary>
		/// Left out of the JSON when null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
		public Dictionary<string, System.Object> parts_power_up_campaign;
	}
}
