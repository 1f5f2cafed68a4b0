/*
 * Request names a haveId along with a PlayerDataScript. The response carries no fields.
 */
namespace JalvoDex.Protocol {
	public class UserCarsSetMyCar {

		public class Request{
			public int haveId;
			public PlayerDataScript reference;
		}

		public class Response {
		}
	}
}
