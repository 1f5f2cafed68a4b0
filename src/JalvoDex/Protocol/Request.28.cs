/*
 * Request names a CarSlotType. The response repeats that slot type next to typed
 * UserPartsGetSlotParts data.
 */
namespace JalvoDex.Protocol {
	public class UserPartsGetSlotParts {

		public class Request{
			public CarSlotType carSlotType;
		}

		public class Response {
			public CarSlotType carSlotType;
			public JalvoDex.JsonSchema.Response.UserPartsGetSlotParts raw;
		}
	}
}
