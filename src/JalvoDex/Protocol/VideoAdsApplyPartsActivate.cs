/*
 * Request and response containers for VideoAdsApplyPartsActivate, with an empty request and a
 * status result.
 */
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    // VideoAdsApplyPartsActivateスキーマを使用。
    public class VideoAdsApplyPartsActivate
    {
        public class Request
        {
        }
        public class Response
        {
            public enum Status
            {
                Success = 0,
                Ignore = 1
            }

            /// <summary>
            /// An unassigned status reads as Success, since that member has the value 0.
            /// </summary>
            public Status status;
            public JalvoDex.JsonSchema.Response.VideoAdsApplyPartsActivate raw;
        }
    }
}
