/*
 * Generic request envelope: protocol version, authenticity token, an Ai block and the typed
 * message.
 */
namespace JalvoDex.Protocol
{
	public class RequestPacket<T>
	{
		public int proto_ver;
		public string authenticity_token;

		public class Ai
		{
			public string[] ss;
			public string c;
			public string a;
			public string af;
		}
	
		public Ai ai;
		public T message = default(T);
	}
}
