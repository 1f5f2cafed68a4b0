/*
 * Request body echoing the temp_message_id from TeamStringRegister's response.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TeamStringVerify
	{
		public string temp_message_id;
	}
}
