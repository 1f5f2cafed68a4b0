/*
 * Request and response shapes for the four in-app store calls of IInGameStoreService. Product data
 * is requested by an array of identifiers and returns a title, description and formatted price for
 * each product. A purchase reports a status plus transaction identifiers and receipts, and
 * FinishPendingTransaction refers back to a transaction by its identifier.
 */
namespace InGameStore.Protocol
{
	public class CanMakePayments
	{
		public class Request
		{
		}
		public class Response
		{
			public bool canMakePayments;
		}
	}

	public class RequestProductData
	{
		public class Request
		{
			public string[] productId;
		}
		public class Response
		{
			public class Product
			{
				public string productIdentifier;
				public string title;
				public string description;
				public string formattedPrice;
			}
			public Product[] products;
			public string errorMessage;
		}
	}

	public class PurchaseProduct
	{
		public class Request
		{
			public string productIdentifier;
			public int quantity;
			public string payload;
		}
		public class Response
		{
			public enum Status { Ok, Failed }
			public Status status;
			public string transactionIdentifier;
			public string productIdentifier;
			public string transactionReceipt;
			public string transactionReceipt2;
			public string currency;
			public float unitPrice;
			public string errorMessage;
		}
	}

	public class FinishPendingTransaction
	{
		public class Request
		{
			public string transactionIdentifier;
		}
		public class Response
		{
		}
	}
}
