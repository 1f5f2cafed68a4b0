/*
 * Empty request paired with a response whose raw field holds typed JsonSchema
 * UserPartsGetPartsActivateTicketNum data.
 */
using JalvoDex.JsonSchema;

namespace JalvoDex.Protocol {
	public class UserItemsGetPartsActivateTicketNum {
		public class Request{
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.UserPartsGetPartsActivateTicketNum raw;
		}
	}
}
