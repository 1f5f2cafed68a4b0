/*
 * Response returning only the car box cars array.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class UserCarsSwapCars
	{
		public Car[] car_box_cars;
	}
}
