/*
 * Declares plain data classes for server responses, one per reply, with snake_case fields.
 * Converter reads Car and its nested types to build a CarParameter. The nested classes group a
 * car's sub-objects: its common specs, dress-up variants, the player's possession of it, race
 * physics and part slots.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 169
namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class Empty {

	}
}

namespace JalvoDex.JsonSchema.Response {
	/// <summary>
	/// Any of these members may be missing. Converter rejects a Car without common, rejects one
	/// without race only when race values are requested, and falls back to common when
	/// dress_up_infos is null or empty.
	/// </summary>
	[Serializable]
	public class Car {

		public Common			common;
		public DressupInfo[]	dress_up_infos;
		public Possession	possession;
		public Race			race;
		public PartsSlot[]	parts_slot;

		public class Common {
			public int				id;
			public int				model_id;
			public int				model_sub_id;
			public int				maker_id;
			public string			maker_name_id;
			public int				maker_sort_no;
			public string			name_id;
			public string			icon_path;
			public int				rarity;
			public int				rp;
			public int				system;
			public int				power;
			public int				dash;
			public int				handling;
			public int				nitro_level;
			public int				fuel_cost;
			public int				max_color_num;
			public int				max_wing_num;
			public int				max_aero_num;
			public int				max_neon_num;
			public bool				is_change_wheel;
			public bool				is_change_neon;
			public bool				is_change_sticker;			
			public int				grade_up_car_id;
			public int				material_car_id;
			public int				sale_price;
			public int				sale_medal;
			public int				buy_medal;
			/// <summary>
			/// Converter does not copy these range limits into the fallback dress-up entry. Only
			/// DressupInfo supplies them.
			/// </summary>
			public int				vehicle_height_max;
			public int				vehicle_height_min;
			public int				wheel_offset_max;
			public int				wheel_offset_min;
			public int				camber_angle_max;
			public int				camber_angle_min;
		}

		public class DressupInfo {
			public int				car_id;
			public int				rarity;
			public int				model_id;
			public int				model_sub_id;
			public int				max_color_num;
			public int				max_wing_num;
			public int				max_aero_num;
			public int				max_neon_num;
			public bool				is_change_wheel;
			public bool				is_change_neon;
			public bool				is_change_sticker;	
			public int				vehicle_height_max;
			public int				vehicle_height_min;
			public int				wheel_offset_max;
			public int				wheel_offset_min;
			public int				camber_angle_max;
			public int				camber_angle_min;
		}

		/// <summary>
		/// Converter copies the chosen dress-up car, the color, wheel, wing, aero and neon indexes,
		/// the sticker flag and the alignment levels from here into CarParameter.
		/// </summary>
		public class Possession {
			public int				have_id;
			public int				aichaku_level;
			public int				aichaku_xp;
			public int				aichaku_next_xp;
			public string			parts_attach_at;
			public int				max_speed;
			public int				max_speed_100_time;
			public int				wheel_id;
			public int				neon_id;
			public int				color_index;
			public int				wing_index;
			public int				aero_index;
			public bool				remove_sticker;
			public string   		get_date;
			public bool				favorite_flag;
			public int				dress_up_car_id;
			public int				model_id;
			public int				model_sub_id;
			public int				vehicle_height_level;
			public int				front_wheel_offset_level;
			public int				front_camber_angle_level;
			public int				rear_wheel_offset_level;
			public int				rear_camber_angle_level;
		}

		/// <summary>
		/// In gear, the first value at or below zero ends the usable gears when Converter counts
		/// them. final_gear is kept as a separate value.
		/// </summary>
		public class Race {
			public float[]	torque;
			public float[]	gear;
			public float	drag_coefficient;
			public float	engine_response;
			public float	rocket_min_rpm;
			public float	rocket_max_rpm;
			public float	mass;
			public float	final_gear;
		}
	
		/// <summary>
		/// type and size describe the slot, while parts is what is fitted in it. Parts repeats type
		/// and size for the part itself.
		/// </summary>
		public class PartsSlot {
			public int			type;
			public int			size;
			public Parts		parts;

			public class Parts {
				public int			id;
				public int			type;
				public int			size;
				public int			max_level;
				public int			rarity;
				public string		name_id;
				public string		setumei_id;
				public string		icon_path;
				public int			power;
				public int			handling;
				public int			dash;
				public int			nitro_level;
				public int			fuel_cost;
				public int			sale_price;
				public int			size_up_parts_id;
				public int			kind;
				public Possession	possession;
						
				/// <summary>
				/// Inside Parts, this nested Possession hides Car.Possession, so the possession
				/// field above refers to this class, which tracks a part's level and the car it is
				/// set on.
				/// </summary>
				public class Possession {
					public int			have_id;
					public int			level;
					public int			kyoka_do;
					public int			kyoka_do_next;
					public int			set_car_have_id;
					public string		set_car_name_id;
					public bool			activate_flag;
					public int			activate_time;
					public string		set_date;
					public string		get_date;
					public bool			favorite_flag;			
				}
			}
		}
	}
}

namespace JalvoDex.JsonSchema.Response {
	public class Achievement {
		public string		achievement_id;
		public float		progress;
	}
}

namespace JalvoDex.JsonSchema.Response {
	public class UsersRegister {
		public string		verify_id;
	}
}

namespace JalvoDex.JsonSchema.Response {
	public class UsersVerify {
		public int			status;
		public string		user_id;
		public string		passphrase;
	}
}

namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class Login {
		public string	name;
		public int		language;
		public int		tutorial_phase;
		public string	player_id;
	}
}

namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class TopGetApiUrl {

		/// <summary>
		/// The values in android_settings are untyped objects, so readers must cast each one.
		/// </summary>
		public bool									is_current_version;
		public bool									is_old_version;
		public VersionInfo							version_info;
		public Dictionary<string, object>			android_settings;
		public bool									disable_apply_resolution;

		public class VersionInfo {
			public int								proto_ver;
			public int								platform_id;
			public string							app_ver;
			public string							server_url;
			public string							s3_url;
			public string							update_url;
			public int								in_review;
		}
	}
}

namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class GetBase {

		/// <summary>
		/// Defaults to the word "empty" rather than null, so a reply without a name still yields
		/// text.
		/// </summary>
		public string			name = "empty";
		public int				level;
		public int				xp;
		public int				xp_next;
		public int				gasoline;
		public int				gasoline_max;
		public int				gasoline_recover_interval;
		public int				nitro;
		public int				coin;
		public int				gold;
		public int				medal;
		public int				mycar_have_id;

	}
}

namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class UserItemsGetGasolinesInfo {

		public int				gasoline;
		public int				gasoline_max;
		public int				item_gasoline_num;
		public int				item_gasoline_half_num;
		public int				nitro_num;
		public int				can_post_twitter;
		public int				can_post_facebook;
		
	}
}


namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class ItemsUseGasoline {
		public int				gasoline;
	}
}


namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class ItemsUseGasolineHalf {
		
		public int				gasoline;
		
	}
}


namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class UserPartsGetSlotParts {
		
		/// <summary>
		/// Reuses Car.PartsSlot.Parts, so each part here has the same fields, possession included,
		/// as a part fitted in a car's slot.
		/// </summary>
		public Car.PartsSlot.Parts[]      parts;
		
	}
}

namespace JalvoDex.JsonSchema.Response {
	[Serializable]
	public class StoryMissionStages {
		public int 			world_id;
		/// <summary>
		/// current_info is created with the object, while stages stays null until filled, so
		/// readers must check stages but not current_info. world_id appears both here and in
		/// CurrentInfo.
		/// </summary>
		public CurrentInfo  current_info = new CurrentInfo();
		public Stage[]		stages;
		
		public class CurrentInfo {
			public bool		all_clear;
			public string 	stage_title_key; 
			public int		mission_clear_ratio;
			public int		world_id;
		}
		
		public class Stage {
			public int			stage_id;
			public int			clear_status;
			public int			mission_clear_ratio;
			public Boss			boss;
			public class Boss {
				public string		name_id;
				public string		icon_path;
			}
		}
	}
}

#pragma warning restore 169
