/*
 * Request body echoing the temp_message_id from ProfileGreetingCommentRegister's response.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class ProfileGreetingCommentVerify
	{
		public string temp_message_id;
	}
}
