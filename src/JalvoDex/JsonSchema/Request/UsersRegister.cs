/*
 * Request body with a name and an integer language; Protocol.UsersRegister.Request mirrors it.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class UsersRegister
	{
		public string name;
		public int language;
	}
}
