/*
 * Response returning a temp_message_id plus an api_name_verify string field.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TeamStringRegister
	{
		public string temp_message_id;
		public string api_name_verify;
	}
}
