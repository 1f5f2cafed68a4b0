/*
 * Describes an iOS device by its model and OS version strings.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class iOSDeviceInfo
	{
		public string model;
		public string os_version;
	}
}
