/*
 * Request names one partsHaveId with a PlayerDataScript, and the response holds typed
 * UserPartsDetachParts data.
 */
namespace JalvoDex.Protocol {
	public class UserPartsDetachParts {

		public class Request {
			public int partsHaveId;
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.UserPartsDetachParts raw;
		}
	}
}
