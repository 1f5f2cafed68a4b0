/*
 * Login request with credentials, device flags, crash report strings, per-platform device info
 * objects and country data.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class Login
	{
		public string user_id;
		public string passphrase;
		public bool jailbreak;
		public bool crack;
		public string[] crash_reports;
		public AndroidInfo android_infos;
		public iOSDeviceInfo ios_device_infos;
		public string country;
		public string bank_id;
	}
}
