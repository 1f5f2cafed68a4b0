/*
 * Request body carrying a request_id; the response returns player_id, name and kantan_number.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TransferWaitGetInfo
	{
		public string request_id;
	}
}
