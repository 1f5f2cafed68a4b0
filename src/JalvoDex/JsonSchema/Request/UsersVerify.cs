/*
 * Request body with verify_id, country and bank_id; Protocol.UsersVerify.Request names the id
 * verifyId instead.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class UsersVerify
	{
		public string verify_id;
		public string country;
		public string bank_id;
	}
}
