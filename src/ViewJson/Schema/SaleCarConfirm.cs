namespace ViewJson.Schema
{
	/// <summary>
	/// The numbers default to 0 and the flag to false until the sender fills them.
	/// </summary>
	public class SaleCarConfirm {
		public int max_rarity;
		public int sale_coin;
		public int sale_medal;
		public bool contain_aichaku_up_car;
	}
}
