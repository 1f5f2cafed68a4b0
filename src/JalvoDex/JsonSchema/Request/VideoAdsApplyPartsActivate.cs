/*
 * Field-less request body; the response carries a single status integer.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class VideoAdsApplyPartsActivate
	{
	}
}
