/*
 * Request pairing a target user id with the temp_message_id from FriendChatRegister's response.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class FriendChatVerify
	{
		public string target_user_id;
		public string temp_message_id;
	}
}
