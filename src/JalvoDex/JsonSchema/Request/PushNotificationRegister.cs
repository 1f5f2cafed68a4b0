/*
 * Request body carrying one device token string for push notification registration.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class PushNotificationRegister
	{
		public string device_token;
	}
}
