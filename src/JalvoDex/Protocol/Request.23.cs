/*
 * Request and Response mirror the same dress-up fields, and each field starts at a sentinel: -1
 * for ids and indexes, -1000 for height, offset and camber levels, and null for removeSticker.
 * Every initializer equals its DefaultValue attribute. So a Json.NET serializer set to ignore
 * defaults writes only the fields that differ from their sentinel. A level of 0 is therefore sent
 * as a real value, while a level left at -1000 is dropped.
 */
using System.ComponentModel;
namespace JalvoDex.Protocol {
	public class CarDressUpsSetDressUp {
		public class Request{
			[DefaultValue(-1)]
			public int carId = -1;
			[DefaultValue(-1)]
			public int dressUpCarId = -1;
			[DefaultValue(-1)]
			public int colorIndex = -1;
			[DefaultValue(-1)]
			public int wingAeroIndex = -1;
			[DefaultValue(-1)]
			public int wheelId = -1;
			/// <summary>
			/// Null leaves the sticker choice unset. True and false are both real choices, since
			/// neither equals the null default.
			/// </summary>
			[DefaultValue(null)]
			public bool? removeSticker;
			[DefaultValue(-1000)]
			public int	vehicleHeightLevel = -1000;
			[DefaultValue(-1000)]
			public int frontWheelOffsetLevel = -1000;
			[DefaultValue(-1000)]
			public int frontCamberAngleLevel = -1000;
			[DefaultValue(-1000)]
			public int rearWheekOffsetLevel = -1000;
			[DefaultValue(-1000)]
			public int rearCamberAngleLevel = -1000;
			public PlayerDataScript reference;
		}

		public class Response{
			[DefaultValue(-1)]
			public int carId = -1;
			[DefaultValue(-1)]
			public int dressUpCarId = -1;
			[DefaultValue(-1)]
			public int colorIndex = -1;
			[DefaultValue(-1)]
			public int wingAeroIndex = -1;
			[DefaultValue(-1)]
			public int wheelId = -1;
			[DefaultValue(null)]
			public bool? removeSticker;
			[DefaultValue(-1000)]
			public int	vehicleHeightLevel = -1000;
			[DefaultValue(-1000)]
			public int frontWheelOffsetLevel = -1000;
			[DefaultValue(-1000)]
			public int frontCamberAngleLevel = -1000;
			[DefaultValue(-1000)]
			public int rearWheekOffsetLevel = -1000;
			[DefaultValue(-1000)]
			public int rearCamberAngleLevel = -1000;
			public JalvoDex.JsonSchema.Response.CarDressUpsSetDressUp raw;
		}
	}
}
