/*
 * Request sets a wheelId on a carId with a PlayerDataScript, and the response echoes a wheelId.
 */
namespace JalvoDex.Protocol {
	public class CarDressUpsSetWheel {

		public class Request{
			public int carId;
			public int wheelId;
			public PlayerDataScript reference;
		}

		public class Response{
			public int wheelId;
		}
	}
}
