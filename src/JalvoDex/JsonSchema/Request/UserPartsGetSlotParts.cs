/*
 * Request body carrying one integer parts slot type.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserPartsGetSlotParts
	{
		public int parts_slot_type;
	}
}
