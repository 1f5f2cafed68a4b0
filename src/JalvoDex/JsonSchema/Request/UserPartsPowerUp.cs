/*
 * Request body naming a base part, the material part ids and a campaign flag.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class UserPartsPowerUp
	{
		public int base_parts_have_id;
		public int[] material_parts_have_ids;
		public bool is_campaign;
	}
}
