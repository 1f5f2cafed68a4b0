/*
 * Request sends a playerId and kantanNumber. The response returns playerId and a requestId for
 * TransferWaitVerify.
 */
namespace JalvoDex.Protocol {
	public class TransferVerify {

		public class Request {
			public string playerId;
			public string kantanNumber;
		}

		public class Response{
			public string playerId;
			public string requestId;
			}
		}
}
