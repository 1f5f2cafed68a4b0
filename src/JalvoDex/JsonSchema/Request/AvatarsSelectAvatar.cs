/*
 * Request body naming an avatar; under Newtonsoft.Json each field is dropped from the JSON while
 * it equals its DefaultValue.
 */
using System;

namespace JalvoDex.JsonSchema.Request
{
	[Serializable]
	public class AvatarsSelectAvatar
	{
		/// <summary>
		/// Written only when it differs from -1.
		/// </summary>
		[System.ComponentModel.DefaultValueAttribute(-1)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public int avatar_id;
		[System.ComponentModel.DefaultValueAttribute(null)]
		[Newtonsoft.Json.JsonProperty(DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.Ignore)]
		public string facebook_user_id;
	}
}
