/*
 * Request body pairing a campaign id with the serial code string.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class TopInputSerialCode
	{
		public int campaign_id;
		public string serial_code;
	}
}
