/*
 * Hand-written request and response pairs for user registration and verification, where each
 * Response keeps the raw JsonSchema response beside camel-cased fields.
 */
namespace JalvoDex.Protocol
{
	public class UsersRegister
	{
		public class Request
		{
			public string name;
			public int language;
		}
		public class Response
		{
			public string verifyId;
			public JalvoDex.JsonSchema.Response.UsersRegister raw;
		}
	}
	
	public class UsersVerify
	{
		public class Request
		{
			public string verifyId;
			public string country;
			public string bank_id;
		}
		public class Response
		{
			/// <summary>
			/// Status values are numbered 0, 1 and 2 in declaration order.
			/// </summary>
			public enum Status
			{
				Success,
				CheackName,
				RegistId,
			}
			public Status status;
			public string userId;
			public string passphrase;
			public JalvoDex.JsonSchema.Response.UsersVerify raw;
		}
	}
}
