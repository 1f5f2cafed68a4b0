/*
 * Serializable request sending a name and language. The response returns user_id and passphrase,
 * the same pair that Login.Request sends.
 */
namespace JalvoDex.Protocol {
	public class RegisterUser {
		[System.Serializable]
		public class Request {
			public string name;
			public int language;
		}

		[System.Serializable]
		public class Response {
			public string user_id;
			public string passphrase;
		}
	}
}
