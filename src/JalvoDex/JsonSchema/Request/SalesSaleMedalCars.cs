/*
 * Request body listing car have ids; the response returns medal and cars.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class SalesSaleMedalCars
	{
		public int[] car_have_ids;
	}
}
