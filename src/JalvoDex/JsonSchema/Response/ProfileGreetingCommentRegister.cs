/*
 * Response returning the temp_message_id to send in the verify request.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class ProfileGreetingCommentRegister
	{
		public string temp_message_id;
	}
}
