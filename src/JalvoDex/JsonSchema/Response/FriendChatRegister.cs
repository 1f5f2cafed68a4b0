/*
 * Response returning the temp_message_id that FriendChatVerify's request sends back.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class FriendChatRegister
	{
		public string temp_message_id;
	}
}
