/*
 * Request names a CarSlotType and the partsHaveId to attach there, with a PlayerDataScript. The
 * response holds typed UserPartsAttachParts data.
 */
namespace JalvoDex.Protocol {
	public class UserPartsAttachParts {

		public class Request {
			public CarSlotType carSlotType;
			public int partsHaveId;
			public PlayerDataScript reference;
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.UserPartsAttachParts raw;
		}
	}
}
