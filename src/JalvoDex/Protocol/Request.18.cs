/*
 * Request carries a PlayerDataScript. Json.NET leaves the response's partsCampaign out of written
 * JSON when it is null, and skips a JSON null for it when reading.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace JalvoDex.Protocol {
	public class UserCarsGetGarageCars {
		public class Request {
			public PlayerDataScript reference;
		}

		public class Response {
			[JsonProperty(NullValueHandling=NullValueHandling.Ignore)]
			public Dictionary<string, object> partsCampaign;
		}
	}
}
