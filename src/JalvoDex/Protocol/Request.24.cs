/*
 * Request sets a colorIndex on a carId with a PlayerDataScript, and the response echoes a
 * colorIndex.
 */
namespace JalvoDex.Protocol {
	public class CarDressUpsSetColor {

		public class Request{
			public int carId;
			public int colorIndex;
			public PlayerDataScript reference;
		}

		public class Response{
			public int colorIndex;
		}
	}
}
