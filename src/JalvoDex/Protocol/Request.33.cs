/*
 * Request carries a PlayerDataScript, and the response holds typed UserPartsMaxTuningParts data in
 * raw.
 */
namespace JalvoDex.Protocol {
	public class UserPartsMaxTuningParts {

		public class Request {
			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserPartsMaxTuningParts raw;
		}
	}
}
