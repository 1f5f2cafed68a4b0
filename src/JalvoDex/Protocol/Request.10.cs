/*
 * Request sends a serialCode for a campaignId, and the response keeps the reply untyped in raw.
 */
namespace JalvoDex.Protocol {
	public class TopInputSerialCode {

		public class Request{
			public int campaignId;
			public string serialCode;
		}

		public class Response{
			public object raw;
		}
	}
}
