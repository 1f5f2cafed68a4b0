/*
 * Empty request. The response holds disableApplyResolution and an AndroidSettings block of three
 * flags and a viewType.
 */
namespace JalvoDex.Protocol {
	public class TopGetApiUrl {

		public class Request {
		}

		public class Response {
			public class AndroidSettings {
				public bool hwAccelerator;
				public bool deviceWidth;
				public bool lowHwConfirm;
				public int viewType;
			}
			public bool disableApplyResolution;
			/// <summary>
			/// Created up front, so androidSettings is not null on a new response even before any
			/// data fills it.
			/// </summary>
			public AndroidSettings androidSettings = new AndroidSettings();
		}
	}
}
