/*
 * Request body echoing TeamRegister's temp_message_id together with the theme ids.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TeamVerify
	{
		public string temp_message_id;
		public int[] theme_ids;
	}
}
