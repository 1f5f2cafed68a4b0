/*
 * Request body pairing a target user id with a comment string.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class FriendChatRegister
	{
		public string target_user_id;
		public string comment;
	}
}
