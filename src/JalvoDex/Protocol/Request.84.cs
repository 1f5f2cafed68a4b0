/*
 * Request sends a userId and passphrase, and the response returns a userId and a requestId.
 */
namespace JalvoDex.Protocol {
	public class TransferTransfer {

		public class Request {
			public string userId;
			public string passphrase;
		}

		public class Response{
			public string userId;
			public string requestId;
			}
		}
}
