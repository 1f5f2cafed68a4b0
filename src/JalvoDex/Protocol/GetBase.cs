/*
 * Groups the data shapes for one call. Request pairs a user_id with a PlayerDataScript,
 * RequestInternal keeps only the user_id, and Response has no fields.
 */
namespace JalvoDex.Protocol {
	public class GetBase {
		[System.Serializable]
		public class Request {
			public string user_id;
			public PlayerDataScript reference;
		}

		[System.Serializable]
		public class Response {
		}

		[System.Serializable]
		public class RequestInternal {
			public string user_id;
		}
	}
}
