/*
 * Request carries only a PlayerDataScript. The response pairs typed raw data with a Status whose
 * zero value is Success, so an unset status reads as Success.
 */
namespace JalvoDex.Protocol {
	public class UserPartsUsePartsActivateTicket {

		public class Request{
			public PlayerDataScript reference;
		}

		public class Response {
			public enum Status{
				Success,
				Ignore
			}
			public Status status;
			public JalvoDex.JsonSchema.Response.UserPartsUsePartsActivateTicket raw;
		}
	}
}
