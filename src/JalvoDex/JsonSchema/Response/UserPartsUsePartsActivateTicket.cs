/*
 * Response carrying a status integer and one Car in mycar.
 */
using System;

namespace JalvoDex.JsonSchema.Response
{
	[Serializable]
	public class UserPartsUsePartsActivateTicket
	{
		public int status;
		public Car mycar;
	}
}
