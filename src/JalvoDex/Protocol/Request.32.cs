/*
 * Request names a base part, an array of material part have ids, an isCampaign flag and a
 * PlayerDataScript. The response holds typed UserPartsPowerUp data.
 */
namespace JalvoDex.Protocol {
	public class UserPartsPowerUp {

		public class Request{
			public int basePartsHaveId;
			public int[] materialPartsHaveIds;
			public bool isCampaign;
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserPartsPowerUp raw;
		}
	}
}
