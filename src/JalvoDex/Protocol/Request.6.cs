/*
 * Request picks a Type, where Twitter is 0 and Facebook is 1 as an int, with a PlayerDataScript.
 * The reply stays untyped.
 */
namespace JalvoDex.Protocol {
	public class UserItemsSnsContribution {

		public class Request{
			public enum Type : int{
				Twitter,
				Facebook
			}

			public Type type;
			public PlayerDataScript reference;
		}

		public class Response{
			public object raw;
		}
	}
}
