namespace ViewJson.Schema
{
	/// <summary>
	/// is_selected starts false and the three counts start at 0 when left unset.
	/// </summary>
	public class SaleCarSelectChanged {
		public bool is_selected;
		public int selected_num;
		public int sale_coin;
		public int sale_medal;
	}
}
