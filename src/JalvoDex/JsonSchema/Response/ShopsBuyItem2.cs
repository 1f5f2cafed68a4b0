/*
 * Field-less response type, so no message keys are bound to fields.
 */
namespace JalvoDex.JsonSchema.Response
{
	public class ShopsBuyItem2
	{
	}
}
