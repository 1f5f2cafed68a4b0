/*
 * Request body naming a base car and a material car by have id.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class UserCarsGradeUpCar
	{
		public int base_car_have_id;
		public int material_car_have_id;
	}
}
