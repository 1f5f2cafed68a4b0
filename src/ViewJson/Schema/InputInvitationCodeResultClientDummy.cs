namespace ViewJson.Schema
{
	/// <summary>
	/// status is a bare int, 0 when unset; its values are not defined here.
	/// </summary>
	public class InputInvitationCodeResultClientDummy {
		public int status;
	}
}
