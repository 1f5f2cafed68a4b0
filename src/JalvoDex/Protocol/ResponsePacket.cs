/*
 * Generic response envelope; error_id starts at 1 when the JSON omits it.
 */
namespace JalvoDex.Protocol
{
	public class ResponsePacket<T>
	{
		public string server_time;
		public string authenticity_token;
		public uint error_id = 1;
		public T message = default(T);
	}
}
