/*
 * Request body listing garage car ids and car box car ids as two arrays.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class UserCarsSwapCars
	{
		public int[] garage_car_ids;
		public int[] car_box_car_ids;
	}
}
