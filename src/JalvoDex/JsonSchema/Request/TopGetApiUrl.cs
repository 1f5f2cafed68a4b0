/*
 * Request body carrying the same per-platform device info objects as Login.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class TopGetApiUrl
	{
		public AndroidInfo android_infos;
		public iOSDeviceInfo ios_device_infos;
	}
}
