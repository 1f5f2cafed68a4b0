/*
 * Request names a base car and a material car by have id, with a PlayerDataScript. The response
 * returns typed result data, an array of lost car have ids, and the Car records for both the base
 * and the material car.
 */
namespace JalvoDex.Protocol {
	public class UserCarsGradeUpCar {

		public class Request{
			public int baseHaveId;		// グレードアップされるカー
			public int materialHaveId; 	// グレードアップのための素材カー

			public PlayerDataScript reference;
		}

		public class Response{
			public JalvoDex.JsonSchema.Response.UserCarsGradeUpCar raw;
			public int[] lostCarHaveId;
			public JalvoDex.JsonSchema.Response.Car lostCarBaseRaw;
			public JalvoDex.JsonSchema.Response.Car lostCarMaterialRaw;
		}
	}
}
