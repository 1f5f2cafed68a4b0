namespace ViewJson.Schema
{
	/// <summary>
	/// items is null, not empty, until set; an Item's price is text while jpy is an int.
	/// </summary>
	public class ShopGoldInfo {
		public Item[] items;
		public int gold;
		public int monthly_limit;
		public int payment;
		public class Item {
			public string product_id;
			public int gold;
			public int jpy;
			public string title;
			public string description;
			public string price;
			public string icon_path;
		}
	}
}
