/*
 * Response with coin, the my-car have id, lost car have ids and the new car.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class UserCarsGradeUpCar
	{
		public int coin;
		public int mycar_have_id;
		public int[] lost_car_have_ids;
		public Car new_car;
	}
}
