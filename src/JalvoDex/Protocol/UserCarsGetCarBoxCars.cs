/*
 * Request and response containers for UserCarsGetCarBoxCars; the request has no fields.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    // UserCarsGetCarBoxCarsスキーマを使用。
    public class UserCarsGetCarBoxCars
    {
        public class Request
        {
        }
        public class Response
        {
            public JalvoDex.JsonSchema.Response.UserCarsGetCarBoxCars raw;
        }
    }
}
