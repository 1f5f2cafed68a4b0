/*
 * Garage and car box counts with their limits, plus two separate car arrays.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class UserCarsGetCarBoxCars
	{
		public int have_cars_num;
		public int have_cars_limit;
		public int car_box_cars_num;
		public int car_box_cars_limit;
		public Car[] _PLAYER_CARS;
		public Car[] car_box_cars;
	}
}
