/*
 * Request carries a urlQuery string, and the response returns its result as responseJson text.
 */
namespace JalvoDex.Protocol {
	public class ViewApiCall {
		public class Request {
			public string urlQuery;
		}
		public class Response {
			public string responseJson;
			}
		}
}
