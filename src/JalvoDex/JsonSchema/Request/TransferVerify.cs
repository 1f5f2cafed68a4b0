/*
 * Request body pairing a player id with a kantan_number string.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TransferVerify
	{
		public string player_id;
		public string kantan_number;
	}
}
