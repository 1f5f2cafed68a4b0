/*
 * Request carries a PlayerDataScript, and the response holds typed UserPartsAllDetachParts data in
 * raw.
 */
namespace JalvoDex.Protocol {
	public class UserPartsAllDetachParts {
		public class Request {
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserPartsAllDetachParts raw;
		}
	}
}
