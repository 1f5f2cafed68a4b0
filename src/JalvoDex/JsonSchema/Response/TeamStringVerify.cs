/*
 * Response carrying a status, a date string and a team_error_id integer.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TeamStringVerify
	{
		public int status;
		public string date;
		public int team_error_id;
	}
}
