/*
 * Request names a gashaId. The response returns paymentNo, freeFlag, gashaId and gashaType beside
 * the full reply, kept as a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace JalvoDex.Protocol {
	public class GashasGetGashaInfo {

		public class Request{
			public int gashaId;
		}

		public class Response{
			public int paymentNo;
			public bool freeFlag;
			public int gashaId;
			public int gashaType;
			public Dictionary<string, object> raw;
		}
	}
}
