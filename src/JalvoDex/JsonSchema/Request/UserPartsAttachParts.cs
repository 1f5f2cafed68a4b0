/*
 * Request body pairing a car slot type with the have id of a part.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserPartsAttachParts
	{
		public int car_slot_type;
		public int have_id;
	}
}
