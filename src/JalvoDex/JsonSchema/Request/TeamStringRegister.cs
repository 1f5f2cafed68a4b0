/*
 * Request body sending a comment and an api_name_verify string.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TeamStringRegister
	{
		public string comment;
		public string api_name_verify;
	}
}
