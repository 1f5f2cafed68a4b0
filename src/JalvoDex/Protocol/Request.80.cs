/*
 * Request sends an isNew flag. The response returns a requestId, which TransferWaitGetInfo.Request
 * sends back.
 */
namespace JalvoDex.Protocol {
	public class TransferGetInfo {

		public class Request {
			public bool isNew;
		}

		public class Response{
			public string requestId;
			}
		}
}
