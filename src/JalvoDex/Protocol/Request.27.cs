/*
 * Request sets removeSticker on a carId with a PlayerDataScript, and the response echoes the flag.
 */
namespace JalvoDex.Protocol {
	public class CarDressUpsSetSticker {

		public class Request{
			public int carId;
			public bool removeSticker;
			public PlayerDataScript reference;
		}

		public class Response {
			public bool removeSticker;
		}
	}
}
