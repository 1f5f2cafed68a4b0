/*
 * Request and Response are both classes with no fields.
 */
namespace JalvoDex.Protocol {
	public class ServerCheck {

		public class Request {
		}

		public class Response{
		}
	}
}
