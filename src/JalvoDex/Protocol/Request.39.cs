/*
 * Request carries a PlayerDataScript, and the response keeps the reply untyped in raw.
 */
namespace JalvoDex.Protocol {
	public class GashasGetGashasInfo {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response{
			public object raw;
		}
	}
}
