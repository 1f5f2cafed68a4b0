/*
 * Ticket count, an integer video-ads flag and its date as a string.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPartsGetPartsActivateTicketNum
	{
		public int ticket_num;
		public int can_view_video_ads;
		public String can_view_video_ads_date;
	}
}
