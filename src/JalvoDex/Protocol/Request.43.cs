/*
 * Like GashasTakeGasha but without freeFlag: the request sends gashaId, paymentNo, takeNum and a
 * PlayerDataScript. The reply stays untyped.
 */
namespace JalvoDex.Protocol {
	public class GashasTakeGoldGasha2 {

		public class Request{
			public int gashaId;
			public int paymentNo;
			public int takeNum;
			public PlayerDataScript reference;
		}

		public class Response{
			public object raw;
		}
	}
}
