/*
 * Request body carrying one integer type value and nothing else.
 */
namespace JalvoDex.JsonSchema.Request
{
	public class UserItemsSnsContribution
	{
        public int type;
	}
}
