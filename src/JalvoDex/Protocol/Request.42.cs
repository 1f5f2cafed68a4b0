/*
 * Request names a gashaId, and the response keeps the reply untyped in raw.
 */
namespace JalvoDex.Protocol {
	public class GashasGetObjectsRateInfo {

		public class Request{
			public int gashaId;
		}

		public class Response{
			public object raw;
		}
	}
}
