/*
 * Response listing prices, each paired with a rarity integer.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class UserCarsGetGradeUpCarInfo
	{
		public class Price
		{
			public int rarity;
			public int price;
		}
		public Price[] rarities;
	}
}
