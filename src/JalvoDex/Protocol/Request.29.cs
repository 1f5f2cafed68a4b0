/*
 * Request carries a PlayerDataScript, and the response holds typed UserPartsGetAllParts data in
 * raw.
 */
namespace JalvoDex.Protocol {
	public class UserPartsGetAllParts {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserPartsGetAllParts raw;
		}
	}
}
