/*
 * Empty request whose response keeps the reply untyped in raw.
 */
namespace JalvoDex.Protocol {
	public class VsBattleSelect {

		public class Request {
		}

		public class Response {
			public object raw;
			}
		}
}
