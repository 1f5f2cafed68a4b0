/*
 * Request body for a combined dress-up change that sends only the settings a caller assigns. Every
 * field starts at the same value as its DefaultValue and is ignored at that value, so under
 * Newtonsoft.Json a new instance serializes to an empty object. Each assignment then adds just
 * that key: setting only wheel_id to 5 yields a message with the single key wheel_id and value 5.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class CarDressUpsSetDressUp
	{
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int car_id = -1;
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int dress_up_car_id = -1;
		
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		[System.ComponentModel.DefaultValueAttribute(-1)]
		public int color_index = -1;
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int wing_aero_index = -1;
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int wheel_id = -1;
		
		/// <summary>
		/// Level fields use -1000 as their unset marker, so -1 is written to the JSON here while
		/// -1000 is not.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		[System.ComponentModel.DefaultValueAttribute(-1000)]
		public int vehicle_height_level = -1000;
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		[System.ComponentModel.DefaultValueAttribute(-1000)]
		public int front_wheel_offset_level = -1000;
		[System.ComponentModel.DefaultValueAttribute(-1000)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int front_camber_angle_level = -1000;
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		[System.ComponentModel.DefaultValueAttribute(-1000)]
		public int rear_wheel_offset_level = -1000;
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		[System.ComponentModel.DefaultValueAttribute(-1000)]
		public int rear_camber_angle_level = -1000;
		
		/// <summary>
		/// Nullable, so false is still written; only null is left out.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(null)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public Nullable<bool> remove_sticker;
	}
}
