/*
 * Response with the medal count, the have-car count and limit, and a cars array.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class SalesBuyMedalCars
	{
		public int medal;
		public int have_cars_num;
		public int have_cars_limit;
		public Car[] cars;
	}
}
