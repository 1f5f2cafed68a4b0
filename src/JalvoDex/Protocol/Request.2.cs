/*
 * Request sends user_id and passphrase, jailbreak and crack flags, crash report strings, country,
 * bank_id and a PlayerDataScript. The response returns name, language and tutorial_phase.
 */
namespace JalvoDex.Protocol {
	public class Login {
		public class Request {
			public string user_id;
			public string passphrase;
			public bool jailbreak;
			public bool crack;
			public string[] crashReports;
			public string country;
			public string bank_id;
			public PlayerDataScript reference;
		}

		public class Response {
			public string name;
			public int language;
			public int tutorial_phase;
		}
	}
}
