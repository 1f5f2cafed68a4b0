/*
 * Request body holding an array of car ids rather than owned-car have ids.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class SalesBuyMedalCars
	{
		public int[] car_ids;
	}
}
