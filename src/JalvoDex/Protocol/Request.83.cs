/*
 * Request sends a playerId and requestId. The response holds a Result, with Process at zero, plus
 * the userId and passphrase that TransferTransfer.Request sends.
 */
namespace JalvoDex.Protocol {
	public class TransferWaitVerify {

		public class Request {
			public string playerId;
			public string requestId;
		}

		public class Response{
			public enum Result{
				Process,
				Success,
			}
			public Result result;
			public string userId;
			public string passphrase;
		}
	}
}
