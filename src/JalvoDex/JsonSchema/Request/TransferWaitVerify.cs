/*
 * Request pairing a player id with a request_id; the response returns a user id and passphrase.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TransferWaitVerify
	{
		public string player_id;
		public string request_id;
	}
}
