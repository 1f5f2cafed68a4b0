/*
 * Request and response containers for UserCarsSwapCars, each carrying garage and car box id
 * arrays.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    // UserCarsSwapCarsスキーマを使用。
    public class UserCarsSwapCars
    {
        public class Request
        {
            public int[] garageCarIds;
            public int[] carBoxCarIds;
        }
        public class Response
        {
            /// <summary>
            /// The response repeats both id arrays beside the parsed raw schema object.
            /// </summary>
            public int[] garageCarIds;
            public int[] carBoxCarIds;
            public JalvoDex.JsonSchema.Response.UserCarsSwapCars raw;
        }
    }
}
