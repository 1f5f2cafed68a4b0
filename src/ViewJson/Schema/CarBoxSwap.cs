namespace ViewJson.Schema
{
	/// <summary>
	/// All four counts start at 0; nothing here keeps a num within its limit.
	/// </summary>
	public class CarBoxSwap {
		public int have_cars_num;
		public int have_cars_limit;
		public int car_box_cars_num;
		public int car_box_cars_limit;
	}
}
