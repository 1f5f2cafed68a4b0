/*
 * Request repeats the verify_id, verify_key and requestId from ShopsBuyGold.Response, together
 * with the product, transaction, currency and price. The response reports a Result, an ErrorCode,
 * buyGold and an afterRequestId. The afterRequestId fits the requestId of
 * ShopsAfterVerifyBuyGold.Request.
 */
namespace JalvoDex.Protocol {
	public class ShopsVerifyBuyGold {

		public class Request {
			public string product_id;
			public string transaction_id;
			public string verify_id;
			public string verify_key;
			public string requestId;
			public string currency;		// 多通貨決済用
			public float unitPrice;		// 多通貨決済用
			public PlayerDataScript reference;
		}

		public class Response{
			/// <summary>
			/// A new response reads Process, the zero value, until result is assigned.
			/// </summary>
			public enum Result{
				Process,
				Success,
				FaildCanCloseTransaction,
				FaildNotCloseTransaction
			}

			/// <summary>
			/// Members run from Success at 0 to InvalidPublicKey at 11, with Unknown pinned at 99.
			/// Inserting a member shifts the numbers of every member after it.
			/// </summary>
			public enum ErrorCode{
				Success,
				VerifyError,
				AppleServerError,
				AppleServerNoResponse,
				ReceiptProcessed,
				VerifyIdProcessed,
				PluginBug,
				InvalidReceiptProductId,
				InvalidReceiptBundleId,
				InvalidProductId,
				InvalidDeveloperPayload,
				InvalidPublicKey,
				Unknown = 99,
			}
			public Result result;
			public ErrorCode errorCode;
			public int buyGold;
			public string afterRequestId;
			public JalvoDex.JsonSchema.Response.ShopsVerifyBuyGold raw;
		}
	}
}
