/*
 * Response holding a medal amount and a cars array.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class SalesSaleMedalCars
	{
		public int medal;
		public Car[] cars;
	}
}
