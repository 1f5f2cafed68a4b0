/*
 * Loads debug master data from JSON text files under the streaming assets folder into in-memory
 * tables, and holds a sample user record for testing. The Start coroutine reads each file in turn
 * with WWW, waits for each download, deserializes the text and fills the matching table. An error
 * in one file is caught, so that table is left partly or wholly empty and loading moves on to the
 * next file. Story stage and mission tables are keyed by nested Key classes that also serve as
 * their own equality comparers. After every file has been tried, Start launches LoadMissing with
 * the same base path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using JalvoDex.JsonSchema.Response;

public partial class BsConnectionDummyServiceDatabase : MonoBehaviour
{
	public enum ItemType
	{
		Gasoline,
		GasolineHalf,
		PartsActivateTicket,
		ExchangeItem,
	}

	/// <summary>
	/// Starts as one record with all fields at their defaults, so readers still get an element if
	/// the race parameter file fails to load; Start replaces the whole array when that file parses.
	/// </summary>
	public MstRaceRecord[] mstRaceTable = { new MstRaceRecord() };

	public bool isReady = false;

	public UserRecord user = new UserRecord();
	
	public class Item
	{
		public ItemType type;
	}

	[Serializable]
	public class UserCar
	{
		public int car_id = 8;
	}

	[Serializable]
	public partial class UserRecord
	{
		public string userId = "0000000";
		public string name;
		public int locale = 5;
		public int gasoline = 100;
		public int gasolineMax = 100;
		public int lastStoryMissionWorld = 1;
		public int lastStoryMissionStage = 1;
		public int lastStoryMissionMissionCount = 0;
		public Car myCar;
		public List<Car> cars = new List<Car>();

		public List<Item> itemList = new List<Item>();

		/// <summary>
		/// Fills itemList with 20 entries in alternating order (Gasoline, GasolineHalf, Gasoline,
		/// ...), giving 10 of each type.
		/// </summary>
		public UserRecord()
		{
			// ガソリンテスト用
			for (int i = 0; i < 10; i++)
			{
				Item item = new Item();
				item.type = ItemType.Gasoline;
				itemList.Add(item);

				item = new Item();
				item.type = ItemType.GasolineHalf;
				itemList.Add(item);
			}
		}
	}

	public class MstRaceRecord
	{
		public int id;
		public int dash_level_max;
		public float rocket_start_nitro_time;
		public float rocket_start_nitro_speed_min;
		public float rocket_start_nitro_speed_max;
		public float mini_nitro_time;
		public float mini_nitro_add_speed;
		public float drift_ultimate_add_speed;
		public int drift_ultimate_probability;
		public float drift_rating_at_just;
		public float drift_rating_at_excellent;
		public float drift_rating_at_good;
		public int drift_cornering_level_max;
		public float nitro_time;
		public float nitro_acceleration_ms;
		public float nitro_over_speed;
		public int nitro_odds;
		public float start_wheel_spin_rate;
		public int nitro_level_max;
		public float side_offset_speed_coeff;
		public float course_out_brake;
		public float drift_brake;
		public float rocket_start_failed_nitro_rate;
	}

	/// <summary>
	/// 車テーブル
	/// </summary>
	[Serializable]
	public partial class CarRecord
	{
		public int id;
		public int system;
		public int mst_torque_curves_id;
		public int rarity;
		public float drag_coefficient;
		public float engine_response;
		public float rocket_min_rpm;
		public float rocket_max_rpm;
		public float mass;
		public int model_id;
		public int sub_model_id;
		public float final_gear;
		public float gear_1;
		public float gear_2;
		public float gear_3;
		public float gear_4;
		public float gear_5;
		public float gear_6;
		public int power;
		public int handling;
		public int dash;
		public int nitro_level;
		public int fuel_cost;
		public string car_name_id;
		public string setumei_id;
		public int mst_maker_id;
		public string icon_path;
		public int max_color_num;
		public int max_aero_num;
		public int max_wing_num;
		public int vehicle_height_min;
		public int vehicle_height_max;
		public int wheel_offset_min;
		public int wheel_offset_max;
		public int camber_angle_min;
		public int camber_angle_max;
	}

	/// <summary>
	/// 低レアリティ車着せ替え
	/// </summary>
	public class CarLowRarityDressUpRecord
	{
		public int mst_car_id;
		public int low_rarity_car_id;
	}

	/// <summary>
	/// ホイールテーブル
	/// </summary>
	public class WheelRecord
	{
		public int mst_object_id;
		public int id;
	}
	
	/// <summary>
	/// Keyed by CarRecord.id and filled from both car files, so the two files share one id space.
	/// </summary>
	public Dictionary<int, CarRecord> masterCarTable = new Dictionary<int, CarRecord>();
	/// <summary>
	/// Keyed by mst_car_id, the car the dress-up entry belongs to, not by low_rarity_car_id.
	/// </summary>
	public MultiMap<int, CarLowRarityDressUpRecord> masterCarLowRarityDressUpTable = new MultiMap<int, CarLowRarityDressUpRecord>();
	/// <summary>
	/// Keyed by WheelRecord.id; mst_object_id plays no part in lookups.
	/// </summary>
	public Dictionary<int, WheelRecord> masterWheelRecord = new Dictionary<int, WheelRecord>();

	/// <summary>
	/// メーカーテーブル
	/// </summary>
	[Serializable]
	public partial class MakerRecord
	{
		public int id;
		public string maker_name_id;
		public string comment;
	}
	
	public Dictionary<int, MakerRecord> masterMakerTable = new Dictionary<int, MakerRecord>();

	/// <summary>
	/// トルクテーブル
	/// </summary>
	[Serializable]
	public class TorqueTableRecord
	{
		public int id;
		public float torque_0;
		public float torque_500;
		public float torque_1000;
		public float torque_1500;
		public float torque_2000;
		public float torque_2500;
		public float torque_3000;
		public float torque_3500;
		public float torque_4000;
		public float torque_4500;
		public float torque_5000;
		public float torque_5500;
		public float torque_6000;
		public float torque_6500;
		public float torque_7000;
		public float torque_7500;
		public float torque_8000;
		public float torque_8500;
		public float torque_9000;
		public float torque_9500;
		public float torque_10000;
		
		/// <summary>
		/// Returns a new 21-element array where index i holds the torque field for i × 500, so
		/// index 0 is torque_0, index 4 is torque_2000 and index 20 is torque_10000. Callers that
		/// change the array do not change the record.
		/// </summary>
		public float[] GetArray()
		{
			float[] curve = new float[21];
			curve[0] = torque_0;
			curve[1] = torque_500;
			curve[2] = torque_1000;
			curve[3] = torque_1500;
			curve[4] = torque_2000;
			curve[5] = torque_2500;
			curve[6] = torque_3000;
			curve[7] = torque_3500;
			curve[8] = torque_4000;
			curve[9] = torque_4500;
			curve[10] = torque_5000;
			curve[11] = torque_5500;
			curve[12] = torque_6000;
			curve[13] = torque_6500;
			curve[14] = torque_7000;
			curve[15] = torque_7500;
			curve[16] = torque_8000;
			curve[17] = torque_8500;
			curve[18] = torque_9000;
			curve[19] = torque_9500;
			curve[20] = torque_10000;
			
			return curve;
		}
	}
	
	public Dictionary<int, TorqueTableRecord> masterTorqueTable = new Dictionary<int, TorqueTableRecord>();

	public class StoryMissionWorldRecord
	{
		public int world_id;
	}

	public Dictionary<int, StoryMissionWorldRecord> masterStoryMissionWorld = new Dictionary<int, StoryMissionWorldRecord>();

	/// <summary>
	/// ストーリーモードステージテーブル
	/// </summary>
	public class StoryMissionStageRecord
	{
		/// <summary>
		/// Two keys match when both world_id and stage_id are equal, regardless of instance. This
		/// Key type also acts as the comparer passed to masterStoryMissionStage.
		/// </summary>
		public class Key : IEqualityComparer<Key>
		{
			public int world_id;
			public int stage_id;
			
			public bool Equals(Key x, Key y)
			{
				if(x.world_id == y.world_id && x.stage_id == y.stage_id)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			
			public int GetHashCode(Key obj)
			{
				// Hashes the two ids as one string, so world 1, stage 2 becomes "1,2". Equal keys
				// always give equal hashes, and the comma keeps world 1, stage 12 ("1,12") apart
				// from world 11, stage 2 ("11,2").
				string str = string.Format("{0},{1}", obj.world_id, obj.stage_id);
				return str.GetHashCode();
			}
		}

		public int world_id;
		public int stage_id;
		public string title_key;
	}

	/// <summary>
	/// A Key instance is passed as the comparer so lookups compare field values; without it, a
	/// freshly built Key with the same ids would not find the stored record, because the default
	/// comparison is by reference.
	/// </summary>
	public Dictionary<StoryMissionStageRecord.Key, StoryMissionStageRecord> masterStoryMissionStage = new Dictionary<StoryMissionStageRecord.Key, StoryMissionStageRecord>(new StoryMissionStageRecord.Key());

	/// <summary>
	/// ストーリーモードミッションテーブル
	/// </summary>
	public partial class StoryMissionMissionRecord
	{
		/// <summary>
		/// Same scheme as the stage key, with mission_id as a third field that must also match.
		/// </summary>
		public class Key : IEqualityComparer<Key>
		{
			public int world_id;
			public int stage_id;
			public int mission_id;

			public bool Equals(Key x, Key y)
			{
				if(x.world_id == y.world_id && x.stage_id == y.stage_id && x.mission_id == y.mission_id)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			
			public int GetHashCode(Key obj)
			{
				// World 1, stage 2, mission 3 hashes the string "1,2,3".
				string str = string.Format("{0},{1},{2}", obj.world_id, obj.stage_id, obj.mission_id);
				return str.GetHashCode();
			}
		}
		
		public int world_id;
		public int stage_id;
		public int mission_id;
		public int course_id;
		public int npc_car_id;
		public int ai_level;
		public int nitro_odds;
		public int nitro_odds_max;
		public int use_gasoline;
		public int get_xp;
		public int get_coin;
		public int boss_flag;
		public int cheat_power;
		public int cheat_cornering;
		public int cheat_dash;
		public int cheat_nitro_level;
		public int color_index;
		public string npc_name_id;
		public string avatar_id;
	}

	public Dictionary<StoryMissionMissionRecord.Key, StoryMissionMissionRecord> masterStoryMissionMission = new Dictionary<StoryMissionMissionRecord.Key, StoryMissionMissionRecord>(new StoryMissionMissionRecord.Key());

	public IEnumerator Start()
	{
		// Every file below is read relative to this folder.
		string urlBase = Path.Combine(Application.streamingAssetsPath, "Debug/DebugResources");

		// On Android the streaming assets path is passed to WWW unchanged; on other platforms it
		// is a plain file path, so it gets a file URL prefix.
		if(Application.platform != RuntimePlatform.Android)
		{
			urlBase = "file:///" + urlBase;
		}

		{ // 車
			string url = Path.Combine(urlBase, "mst_cars.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				// Any exception here, whether from parsing or from a duplicate id, is swallowed by
				// the empty catch. Records added before the failure stay in the table.
				CarRecord[] records = JsonHelper.Deserialize<CarRecord[]>(www.text.Trim());

				foreach(var record in records)
				{
					// Dictionary.Add throws on a repeated id. The catch then drops that record and
					// every record after it in this file.
					masterCarTable.Add(record.id, record);
				}
			}
			catch(Exception e)
			{
			}
		}
		
		{ // 車 Japanese
			string url = Path.Combine(urlBase, "mst_cars_japanese.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				CarRecord[] records = JsonHelper.Deserialize<CarRecord[]>(www.text.Trim());

				foreach (var record in records)
				{
					// An id already loaded from mst_cars.txt makes Add throw. The rest of this
					// file is then skipped, while its earlier records and all records from the
					// first file remain.
					masterCarTable.Add(record.id, record);
				}
			}
			catch(Exception e)
			{
			}
		}

		{ // 低レアリティ車着せ替え
			string url = Path.Combine(urlBase, "mst_car_low_rarity_dress_ups.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				CarLowRarityDressUpRecord[] records = JsonHelper.Deserialize<CarLowRarityDressUpRecord[]>(www.text.Trim());
				
				foreach(var record in records)
				{
					// Records are filed under mst_car_id, so the table groups dress-ups by the
					// owning car.
					masterCarLowRarityDressUpTable.Add(record.mst_car_id, record);
				}
			}
			catch(Exception e)
			{
			}
		}
		
		
		{ // トルクカーブ
			string url = Path.Combine(urlBase, "mst_torque_curves.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				TorqueTableRecord[] records = JsonHelper.Deserialize<TorqueTableRecord[]>(www.text.Trim());

				foreach(var record in records)
				{
					masterTorqueTable.Add(record.id, record);
				}
			}
			catch(Exception e)
			{
			}

		}
		{ // ホイールテーブル
			string url = Path.Combine(urlBase, "mst_wheels.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				WheelRecord[] records = JsonHelper.Deserialize<WheelRecord[]>(www.text.Trim());

				foreach(var record in records)
				{
					masterWheelRecord.Add(record.id, record);
				}
			}
			catch(Exception e)
			{
			}
		}

		{ // メーカーテーブル
			string url = Path.Combine(urlBase, "mst_makers.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				MakerRecord[] records = JsonHelper.Deserialize<MakerRecord[]>(www.text.Trim());

				foreach(var record in records)
				{
					masterMakerTable.Add(record.id, record);
				}
			}
			catch(Exception e)
			{
			}
		}

		{ // レーステーブル
			string url = Path.Combine(urlBase, "mst_race_parameters.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				MstRaceRecord[] records = JsonHelper.Deserialize<MstRaceRecord[]>(www.text.Trim());
				
				// Assigns the parsed array as a whole. If parsing throws, this line is never
				// reached and the previous array stays in place.
				mstRaceTable = records;
			}
			catch(Exception e)
			{
			}
		}

		{ // ストーリーミッション：ミッション
			string url = Path.Combine(urlBase, "mst_story_missions.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				StoryMissionMissionRecord[] records = JsonHelper.Deserialize<StoryMissionMissionRecord[]>(www.text.Trim());
				
				foreach(var record in records)
				{
					// A new Key is built for each record because the dictionary keeps the key
					// object itself. A repeated world, stage and mission triple throws in Add and
					// ends this file's loop.
					StoryMissionMissionRecord.Key key = new StoryMissionMissionRecord.Key();
					key.world_id = record.world_id;
					key.stage_id = record.stage_id;
					key.mission_id = record.mission_id;
					masterStoryMissionMission.Add(key, record);
				}
			}
			catch(Exception e)
			{
			}
		}




		{ // ストーリーミッション：ステージ
			string url = Path.Combine(urlBase, "mst_story_stages.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				StoryMissionStageRecord[] records = JsonHelper.Deserialize<StoryMissionStageRecord[]>(www.text.Trim());
				
				foreach(var record in records)
				{
					StoryMissionStageRecord.Key key = new StoryMissionStageRecord.Key();
					key.world_id = record.world_id;
					key.stage_id = record.stage_id;
					// The key uses world_id and stage_id only, so two stage rows with the same
					// pair collide in Add.
					masterStoryMissionStage.Add(key, record);
				}
			}
			catch(Exception e)
			{
			}
		}

		{ // ストーリーミッション：ワールド
			string url = Path.Combine(urlBase, "mst_story_worlds.txt");
			
			WWW www = new WWW(url);
			yield return www;
			
			try
			{
				StoryMissionWorldRecord[] records = JsonHelper.Deserialize<StoryMissionWorldRecord[]>(www.text.Trim());
				
				foreach(var record in records)
				{
					// Keyed by world_id; a repeated world id stops this file's loop through the
					// catch.
					masterStoryMissionWorld.Add(record.world_id, record);
				}
			}
			catch(Exception e)
			{
			}

		}
		// LoadMissing runs as a separate coroutine, so Start returns without waiting for it.
		StartCoroutine(LoadMissing(urlBase));
	}
}
