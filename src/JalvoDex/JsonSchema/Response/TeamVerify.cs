/*
 * Response carrying only an integer status.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class TeamVerify
	{
		public int status;
	}
}
