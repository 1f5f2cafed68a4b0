/*
 * Response carrying a single request_id string.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TransferGetInfo
	{
		public string request_id;
	}
}
