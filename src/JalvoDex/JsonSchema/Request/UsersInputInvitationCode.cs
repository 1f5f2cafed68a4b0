/*
 * Request body carrying one invitation code string.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class UsersInputInvitationCode
	{
		public string invitation_code;
	}
}
