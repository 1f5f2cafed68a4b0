/*
 * Same as SalesBuyMedalCars' response, plus an exchange item count.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class SalesGetBuyMedalCarInfo
	{
		public int medal;
		public int have_cars_num;
		public int have_cars_limit;
		public int exchange_item_num;
		public Car[] cars;
	}
}
