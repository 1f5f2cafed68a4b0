/*
 * Request sends the requestId from TransferGetInfo. The response holds a Result, with Process at
 * zero, a SucceedInfo block, and the whole reply as a string-keyed dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalvoDex.Protocol {
	public class TransferWaitGetInfo {

		public class Request {
			public string requestId;
		}

		public class Response{
			public enum Result{
				Process,
				Success,
			}

			public class SucceedInfo{
				public string player_id;	//	プレイヤー ID
				public string name;			//	プレイヤー名
				/// <summary>
				/// Together with player_id, this value fills the playerId and kantanNumber of
				/// TransferVerify.Request.
				/// </summary>
				public string kantan_number;
				public bool can_new;		//	勿体無いチェック
			}

			public Result result;
			public SucceedInfo succeedInfo;
			public Dictionary<string, object> raw;
		}
	}
}
