/*
 * Response with an integer result and a request_id string.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TransferWaitTransfer
	{
		public int result;
		public string request_id;
	}
}
