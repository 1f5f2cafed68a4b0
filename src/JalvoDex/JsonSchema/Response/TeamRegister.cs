/*
 * Response returning the temp_message_id that TeamVerify's request sends back.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TeamRegister
	{
		public string temp_message_id;
	}
}
