/*
 * Request body for the sticker flag of a car; car_id is left out of the JSON while it is 0.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class CarDressUpsSetSticker
	{
		[System.ComponentModel.DefaultValueAttribute(0)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int car_id;
		public bool remove_sticker;
	}
}
