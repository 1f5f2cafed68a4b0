/*
 * Same shape as UserItemsUseGasoline: a PlayerDataScript goes in and a convertSrcJson string comes
 * out.
 */
namespace JalvoDex.Protocol {
	public class UserItemsUseGasolineHalf {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response{
			public string convertSrcJson;
			}
		}
}
