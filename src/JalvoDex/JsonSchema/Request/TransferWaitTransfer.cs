/*
 * Request body pairing a user id with a request_id string.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TransferWaitTransfer
	{
		public string user_id;
		public string request_id;
	}
}
