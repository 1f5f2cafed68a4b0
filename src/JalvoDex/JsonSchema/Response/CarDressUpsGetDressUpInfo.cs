/*
 * Dress-up options for a car: color ids, wheel entries with icon paths, neon entries with ids and
 * paths, and a wheel-adjust availability flag.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class CarDressUpsGetDressUpInfo
	{
		public class WheelInfo
		{
			public int wheel_id;
			public string maker_icon_path;
			public string wheel_logo_path;
			public string wheel_icon_path;
		}
		public int[] color_ids;
		public WheelInfo[] wheels;
		public class NeonInfo
		{
			public string logo_path;
			public string icon_path;
			public int id;
		}
		public NeonInfo[] neons;
		public bool wheel_adjust_available;
	}
}
