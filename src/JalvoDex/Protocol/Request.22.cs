/*
 * Empty request whose response holds typed CarDressUpsGetDressUpInfo data in raw.
 */
namespace JalvoDex.Protocol {
	public class CarDressUpsGetDressUpInfo {
		public class Request{}
		
		public class Response{
			public JalvoDex.JsonSchema.Response.CarDressUpsGetDressUpInfo raw;
		}
	}
}
