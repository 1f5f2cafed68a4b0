/*
 * Request body carrying a user id and a passphrase, as Login does.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TransferTransfer
	{
		public string user_id;
		public string passphrase;
	}
}
