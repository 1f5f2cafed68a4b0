/*
 * Request sends gashaId, paymentNo, takeNum and freeFlag, the fields GashasGetGashaInfo.Response
 * returns, plus a PlayerDataScript. The reply stays untyped.
 */
namespace JalvoDex.Protocol {
	public class GashasTakeGasha {

		public class Request{
			public int gashaId;
			public int paymentNo;
			public int takeNum;
			public bool freeFlag;
			public PlayerDataScript reference;
		}

		public class Response{
			public object raw;
		}
	}
}
