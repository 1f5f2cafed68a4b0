/*
 * Request carries a productId, transactionId, two receipt strings, currency and unitPrice. The
 * response returns verify_id, verify_key and requestId. Together with the product, currency and
 * price fields, these make up ShopsVerifyBuyGold.Request, so that call must follow this one.
 */
namespace JalvoDex.Protocol {
	public class ShopsBuyGold {

		public class Request {
			public string productId;
			public string transactionId;
			public string receipt;
			public string receipt2;	// 多通貨決済用
			public string currency;	// 多通貨決済用
			public float unitPrice;	// 多通貨決済用
		}

		public class Response {
			public string productId;
			public string verify_id;
			public string verify_key;
			public string requestId;
			public string currency;		// 多通貨決済用
			public float unitPrice;		// 多通貨決済用
			public JalvoDex.JsonSchema.Response.ShopsBuyGold raw;
		}
	}
}
