/*
 * Response holding only a request_id string.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TransferVerify
	{
		public string request_id;
	}
}
