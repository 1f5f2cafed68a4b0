/*
 * Plain data classes whose public fields are serialized with Newtonsoft.Json, covering profile,
 * garage, tuning, parts list and parts power-up values. Nested classes give the shape of nested
 * objects and arrays. Field names become the JSON keys, so renaming a field changes the output.
 * Only ActivateTime carries logic: it compares and hashes its three fields. A few members use
 * Newtonsoft attributes to leave keys out of the output.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using JalvoDex.JsonSchema.Response;

namespace ViewJson.Schema
{
	public class ProfileHeader
	{
		public string name;
		public int level;
		public int xp;
		public int xp_next;
		public int gasoline;
		public int gasoline_max;

		public int nitro;

		public int coin;
		public int gold;

		/// <summary>
		/// Created with the header, so a new ProfileHeader always has a MyCar to fill.
		/// </summary>
		public MyCar mycar = new MyCar();
		
		public class MyCar
		{
			public string name_id;
			public string maker_name_id;
			public string icon_path;
			public int rarity;
			public int rp;
			
		}
	}
	

	public class NowGasoline
	{
		public int gasoline;
		/// <summary>
		/// Starts at 1, not 0, when nothing sets it.
		/// </summary>
		public int gasoline_max = 1;
	}
	
	
	public class PlayerCars
	{
		public string sort;
		public string sort_order;
		public int[] maker_id;
		public int[] system;
		public Car[] cars;
		
		public class Car
		{
			public int have_id;
			public int aichaku;
			public int aichaku_xp;
			public int aichaku_next_xp;
			
			public bool mycar;
			
			public string name_id;
			public int maker_id;
			public string maker_name_id;
			public string icon_path;
			public int rarity;
			public int rp;
			public int system;
			
			public int power;
			public int dash;
			public int handling;
			public int nitro_level;
			public int fuel_cost;
			public int used_slot_size;
			public int total_slot_size;
			public bool favorite_flag;
			public int grade_up_car_id;
			/// <summary>
			/// Stays null unless set.
			/// </summary>
			public ActivateTime activate_time;
			/// <summary>
			/// Hours, minutes and seconds with value equality.
			/// </summary>
			public class ActivateTime
			{
				/// <summary>
				/// With DefaultValueHandling.Ignore, Newtonsoft leaves h out of the JSON when it
				/// equals the declared default of -1. The field itself still starts at 0, and a 0
				/// is written. m and s below follow the same rule.
				/// </summary>
				[Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
				[DefaultValue(-1)]
				public int h;
				[Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
				[DefaultValue(-1)]
				public int m;
				[Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
				[DefaultValue(-1)]
				public int s;
				
				/// <summary>
				/// An argument that is null or not an ActivateTime compares false; otherwise the
				/// typed overload compares the fields.
				/// </summary>
				public override bool Equals(object obj)
				{
					if (obj == null)
						return false;
					ActivateTime p = obj as ActivateTime;
					return this.Equals(p);
				}
				public bool Equals(ActivateTime p)
				{
					if ( object.ReferenceEquals(p, null) )
					{
						return false;
					}
					// Two instances are equal only when hours, minutes and seconds all match.
					return (this.h == p.h) && (this.m == p.m) && (this.s == p.s);
				}
				public override int GetHashCode()
				{
					// Places h in the upper bits, with the low 8 bits of m and s below it. For
					// example, h=1, m=2, s=3 gives 65536 + 512 + 3 = 66051. Equal instances always
					// hash alike; minutes or seconds above 255 lose their high bits in the hash.
					return (h<<16)|((m&0xff)<<8)|(s&0xff);
				}
			}
		}
		
	}
	
	
	public class GarageHeader
	{
		public string name_id;
		public string maker_name_id;
		public int aichaku;
		public int aichaku_xp;
		public int aichaku_next_xp;
		public int system;
		public int rarity;
		public int rp;
		public int power;
		public int handling;
		public int dash;
		public int nitro_level;
		public int fuel_cost;
		
		public int used_slot_size;
		public int total_slot_size;

		public bool enable_car_gradeup;
		public bool car_box_available;

		/// <summary>
		/// NullValueHandling.Ignore drops the key from the JSON when the dictionary is null instead
		/// of writing null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.Dictionary<string, object> parts_power_up_campaign;
	}
	
	/// <summary>
	/// Pairs an owned car's have_id with a single total activate time.
	/// </summary>
	public class CarPartsActivateTime
	{
		public int haveId;
		public int allActivateTime;
	}

	/// <summary>
	/// A total plus per-slot activate times, keyed by slot type.
	/// </summary>
	public class MyCarPartsActivateTimes
	{
		public int allActivateTime;
		public PartsSlot[] partsSlot;
		public class PartsSlot
		{
			public JalvoDex.Protocol.CarSlotType type;
			public int activateTime;
		}
	}

	public class CarTuningTop
	{
		public int rp;
		public int power;
		public int dash;
		public int handling;
		public int nitro_level;
		public int fuel_cost;
		public int used_slot_size;
		public int total_slot_size;
		public int activate_time;
		public PartsSlot[] parts_slot;
		public class PartsSlot
		{
			public JalvoDex.Protocol.CarSlotType type;
			public int size;
			public Parts parts;
			public class Parts
			{
				public int id;
				public int size;
				public int rarity;
				public int max_level;
				public string name_id;
				public string icon_path;
				public int level;
				public int kyoka_do;
				public int kyoka_do_next;
				public int power;
				public int handling;
				public int dash;
				public int nitro_level;
				public int fuel_cost;
				public int activate_time;
				public int size_up_parts_id;
				public bool favorite_flag;
				public int kind;
			}
		}
		
	}
	
	
	public class PartsList
	{
		public string sort;
		public string sort_order;
		public string slot_type;
		public Parts[] parts;
		public class Parts
		{
			public int id;
			public int type;
			public int size;
			public bool is_over_size;
			public int max_level;
			public int rarity;
			public string name_id;
			public string icon_path;
			public int power;
			public int handling;
			public int dash;
			public int nitro_level;
			public int fuel_cost;
			public bool set_mycar;
			public string set_car_name_id;
			public int have_id;
			public int level;
			public int kyoka_do;
			public int kyoka_do_next;
			public int activate_time;
			public bool set_this_slot;
			public int size_up_parts_id;
			public bool favorite_flag;
			public int kind;
			public string get_date;
		}
	}

	public class UsePartsTicketConfirmation
	{
		public int ticket_num;
	}

	public class PartsPowerUpTop
	{
		public int coin;
		public int use_coin;
		public BaseParts base_parts;
		public MaterialParts[] material_parts;

		/// <summary>
		/// Same null handling as the garage header's campaign dictionary: the key is omitted when
		/// null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public System.Collections.Generic.Dictionary<string, object> parts_power_up_campaign;

		/// <summary>
		/// The base part carries full stats and ownership data, while MaterialParts below keeps
		/// only display fields.
		/// </summary>
		public class BaseParts
		{
			public int id;
			public int type;
			public int size;
			public int max_level;
			public int rarity;
			public string name_id;
			public string icon_path;
			public int power;
			public int handling;
			public int dash;
			public int nitro_level;
			public int fuel_cost;
			public int size_up_parts_id;
			public bool base_selected;
			public bool material_selected;
			public int have_id;
			public int level;
			public int kyoka_do;
			public int kyoka_do_next;
			public int set_car_have_id;
			public string set_car_name_id;
			public string get_date;
			public bool favorite_flag;
			public int kind;
		}
		public class MaterialParts
		{
			public int rarity;
			public string name_id;
			public string icon_path;
			public int level;
			public int kyoka_do;
			public int kind;
		}
	}
	
	
	public class PartsPowerUpBaseSelect
	{
		public PlayerDataScript.PartsPowerUpCategory category;
		public PlayerDataScript.PartsSort sort;
		public PlayerDataScript.SortOrder sort_order;
		public Parts[] parts;
		public class Parts
		{
			public int id;
			public int type;
			public int size;
			public int max_level;
			public int rarity;
			public string name_id;
			public string icon_path;
			public int power;
			public int handling;
			public int dash;
			public int nitro_level;
			public int fuel_cost;
			public int size_up_parts_id;
			public bool base_selected;
			public bool material_selected;
			public int have_id;
			public int level;
			public int kyoka_do;
			public int kyoka_do_next;
			public int set_car_have_id;
			public string set_car_name_id;
			public bool favorite_flag;

			public int kind;
		}
	}
	
	
	
	public class PartsPowerUpMaterialSelect
	{
		public int coin;
		public int use_coin;
		public PlayerDataScript.PartsPowerUpCategory category;
		public PlayerDataScript.PartsSort sort;
		public PlayerDataScript.SortOrder sort_order;
		public int material_selected_num;
		public Parts[] parts;
		public class Parts
		{
			public int id;
			public int type;
			public int size;
			public int max_level;
			public int rarity;
			public string name_id;
			public string icon_path;
			public int power;
			public int handling;
			public int dash;
			public int nitro_level;
			public int fuel_cost;
			public int size_up_parts_id;
			public bool base_selected;
			public bool material_selected;
			public int have_id;
			public int level;
			public int kyoka_do;
			public int kyoka_do_next;
			public int set_car_have_id;
			public string set_car_name_id;
			public bool favorite_flag;
			public int kind;
		}
	}
	
	
	/// <summary>
	/// Minimal update sent after one material part is toggled.
	/// </summary>
	public class PartsPowerUpMaterialSelectChanged
	{
		public int use_coin;
		public int material_selected_num;
		public bool material_selected;
	}
}
