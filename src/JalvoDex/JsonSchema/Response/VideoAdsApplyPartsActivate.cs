/*
 * Response carrying only an integer status.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class VideoAdsApplyPartsActivate
	{
		public int status;
	}
}
