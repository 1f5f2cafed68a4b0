/*
 * Request and response containers for TransferWaitTransfer, sending a user id and request id and
 * receiving a result.
 */
using System.Collections.Generic;
using JalvoDex;
using LitJson;

namespace JalvoDex.Protocol
{
    public class TransferWaitTransfer
    {
        public class Request
        {
            public string userId;
            public string requestId;
        }
        public class Response
        {
            public enum Result
            {
                Process = 0,
                Success = 1,
            }
            /// <summary>
            /// Starts at Process and raw stays null until a response is filled in.
            /// </summary>
            public Result result = Result.Process;
            public string userId;
            public string requestId;
            public string birthday;
            public Dictionary<string, object> raw = null;
        }
    }
}
