/*
 * Response with a result code, a player id, a name, a kantan_number and a can_new flag.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TransferWaitGetInfo
	{
		public int result;
		public string player_id;
		public string name;
		public string kantan_number;
		public bool can_new;
	}
}
