/*
 * Request body sending a comment; the response returns a temp_message_id.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class ProfileGreetingCommentRegister
	{
		public string comment;
	}
}
