/*
 * Request body carrying only an is_new flag; the response returns a request_id.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TransferGetInfo
	{
		public bool is_new;
	}
}
