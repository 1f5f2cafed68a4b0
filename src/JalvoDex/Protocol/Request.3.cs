/*
 * Serializable outer class whose request carries a PlayerDataScript and whose response holds typed
 * UserItemsGetGasolinesInfo data.
 */
namespace JalvoDex.Protocol {
	[System.Serializable]
	public class UserItemsGetGasolinesInfo {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserItemsGetGasolinesInfo raw;
			}
		}
}
