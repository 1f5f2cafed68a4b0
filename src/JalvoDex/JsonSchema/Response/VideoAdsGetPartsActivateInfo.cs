/*
 * Response carrying only the can_view_video_ads integer.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class VideoAdsGetPartsActivateInfo
	{
		public int can_view_video_ads;
	}
}
