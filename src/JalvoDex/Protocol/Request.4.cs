/*
 * Request carries only a PlayerDataScript, and the response returns a single string in
 * convertSrcJson.
 */
namespace JalvoDex.Protocol {
	public class UserItemsUseGasoline {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response{
			public string convertSrcJson;
			}
		}
}
