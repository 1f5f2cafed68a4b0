/*
 * Response carrying one request_id string and nothing else.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TransferTransfer
	{
		public string request_id;
	}
}
