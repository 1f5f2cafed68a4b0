/*
 * Request body sending text with theme ids; the response yields a temp_message_id.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TeamRegister
	{
		public string text;
		public int[] theme_ids;
	}
}
