/*
 * Response with a result code plus the user id and passphrase that Login sends.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TransferWaitVerify
	{
		public int result;
		public string user_id;
		public string passphrase;
	}
}
