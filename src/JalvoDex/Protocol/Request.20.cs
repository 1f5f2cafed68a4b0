/*
 * Empty request whose response holds typed UserCarsGetGradeUpCarInfo data in raw.
 */
namespace JalvoDex.Protocol {
	public class UserCarsGetGradeUpCarInfo {

		public class Request {
		}

		public class Response {
			public JalvoDex.JsonSchema.Response.UserCarsGetGradeUpCarInfo raw;
			}
		}
}
