/*
 * Response carrying an integer status and a comment string.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class ProfileGreetingCommentVerify
	{
		public int status;
		public string comment;
	}
}
