namespace ViewJson.Schema
{
	/// <summary>
	/// gold and buy_gold are separate int amounts, each 0 until set.
	/// </summary>
	public class ShopBuyGoldGold {
		public int gold;
		public int buy_gold;
	}
}
