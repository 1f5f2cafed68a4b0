/*
 * Request sets a neonId on a carId with a PlayerDataScript, and the response echoes a neonId.
 */
namespace JalvoDex.Protocol {
	public class CarDressUpsSetNeon {

		public class Request{
			public int carId;
			public int neonId;
			public PlayerDataScript reference;
		}

		public class Response {
			public int neonId;
		}
	}
}
