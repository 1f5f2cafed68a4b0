using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using JalvoDex.JsonSchema.Response;

// ダミーサーバーのデータベースの残り: 追加のマスターデータ、ユーザーの状態、ユーザーの保存
public partial class BsConnectionDummyServiceDatabase
{
	/// <summary>
	/// 付与物 (object_type: 1 車, 2 コイン, 3 パーツ, 5 アイテム(ItemType), 7 ゴールド, 8 メダル)
	/// </summary>
	public class ObjectRecord
	{
		public int object_type;
		public int object_id;
		public int num;
		public string name_id;
		public string icon_path;
		public int rate;
	}

	/// <summary>
	/// Master parts add activate_time, which NewParts copies into each owned part's possession.
	/// </summary>
	public class PartsRecord : Car.PartsSlot.Parts
	{
		public int activate_time;
	}

	public class GashaRecord
	{
		public int id;
		public int type;	// 3: ゴールドガシャ、それ以外はコインガシャ
		public string name_id;
		public int price;
		public ObjectRecord[] objects;
	}

	public class ShopItemRecord
	{
		public int id;
		public string name_id;
		public string icon_path;
		public int gold;
		public ObjectRecord[] objects;
	}

	public class CodeRecord
	{
		public int campaign_id;
		public string code;
		public string end_date;
		public ObjectRecord[] objects;
	}

	/// <summary>
	/// present_no is the user's own id for the entry, taken from NewId.
	/// </summary>
	public class PresentRecord : UserPresentsGetReceivedInfo.Receive
	{
		public int present_no;
		public int object_id;
	}

	public class GoldLimit
	{
		public int age;		// この年齢未満
		public int limit;	// 月の上限(円)
	}

	public class SettingsRecord
	{
		public string app_ver;
		public string update_url;
		public int in_review;
		public int maintenance;
		public int gasoline_recover_interval;
		public int xp_per_level;
		public int have_cars_limit;
		public int car_box_cars_limit;
		public int parts_cost;
		public int kyoka_next;
		public int kyoka_material;
		public int exchange_item_cost;
		public int max_name_length;
		public int max_text_length;
		public int video_ads_per_day;
		public int tutorial_gasha_id;
		public int[] init_car_ids;
		public int[][] parts_slot_sizes;	// レアリティ毎、CarSlotType順
		public string[] ng_words;
		public UserCarsGetGradeUpCarInfo.Price[] grade_up_prices;
		public GoldLimit[] gold_monthly_limits;
		public ObjectRecord[] rookie_rewards;
		public ObjectRecord[] sns_rewards;
	}

	public partial class StoryMissionMissionRecord
	{
		public string scenario_id;	// ストーリー (story/<id>_s|_w|_l.json)、なければ null
	}

	public partial class MakerRecord
	{
		public int sort_no;
	}

	public partial class CarRecord
	{
		public int sale_price;
		public int sale_medal;
		public int buy_medal;
		public int grade_up_car_id;
		public int material_car_id;
		public int max_neon_num;
		public bool is_change_wheel;
		public bool is_change_neon;
		public bool is_change_sticker;
	}

	public partial class UserRecord
	{
		public string passphrase;
		public string playerId = "100000001";
		public int level = 1;
		public int xp;
		public int coin = 10000;
		public int gold;
		public int medal;
		public int avatarId;
		public int tutorialPhase;
		public int lastId;
		public int paymentNo = 1;
		public int monthlyPayment;
		public string paymentMonth;
		public string birthday;
		public string lastLoginDateUtc;
		public string kantanNumber;
		public string greetingComment;
		public string deviceToken;
		public string teamText;
		public int[] teamThemeIds;
		public int winningStreak;
		public Dictionary<int, string> ghosts = new Dictionary<int, string>();	// コース id ごとに最後に送られたゴーストデータ
		public DateTime gasolineAt;
		public string videoAdsDate;
		public int videoAdsCount;
		public object tutorialGasha;
		public Dictionary<string, string> teamStrings = new Dictionary<string, string>();
		public Dictionary<string, string> snsDates = new Dictionary<string, string>();
		public List<string> chats = new List<string>();
		public List<string> usedCodes = new List<string>();
		public List<string> transactions = new List<string>();
		public List<Car> carBox = new List<Car>();
		public List<Car.PartsSlot.Parts> parts = new List<Car.PartsSlot.Parts>();
		public List<PresentRecord> presents = new List<PresentRecord>();
		public List<PresentRecord> received = new List<PresentRecord>();
	}

	public SettingsRecord settings;
	public PartsRecord[] masterParts;
	public GashaRecord[] masterGashas;
	public ShopItemRecord[] masterShopItems;
	public ShopsGetGoldsInfo.Gold[] masterGolds;
	public PresentRecord[] masterPresents;
	public TutorialGetInitAvatar.Avatar[] masterAvatars;
	public CodeRecord[] masterSerialCodes;
	public CodeRecord[] masterInvitationCodes;

	/// 受付中の一時ID (認証ID、メッセージID、引継ぎ、課金など)
	public Dictionary<string, object> pending = new Dictionary<string, object>();

	string savePath
	{
		get { return Path.Combine(Application.persistentDataPath, "BsConnectionDummyServiceDatabase.json"); }
	}

	IEnumerator LoadMissing(string urlBase)
	{
		var names = new[] { "mst_settings.txt", "mst_parts.txt", "mst_gashas.txt", "mst_shop_items.txt", "mst_golds.txt", "mst_presents.txt", "mst_avatars.txt", "mst_serial_codes.txt", "mst_invitation_codes.txt" };
		var texts = new Dictionary<string, string>();
		foreach (var name in names)
		{
			WWW www = new WWW(Path.Combine(urlBase, name));
			yield return www;
			texts[name] = www.text.Trim();
		}
		// The order of the file names fixes each index below. The settings file holds an array,
		// and its first element is the settings.
		settings = JsonHelper.Deserialize<SettingsRecord[]>(texts[names[0]])[0];
		masterParts = JsonHelper.Deserialize<PartsRecord[]>(texts[names[1]]);
		masterGashas = JsonHelper.Deserialize<GashaRecord[]>(texts[names[2]]);
		masterShopItems = JsonHelper.Deserialize<ShopItemRecord[]>(texts[names[3]]);
		masterGolds = JsonHelper.Deserialize<ShopsGetGoldsInfo.Gold[]>(texts[names[4]]);
		masterPresents = JsonHelper.Deserialize<PresentRecord[]>(texts[names[5]]);
		masterAvatars = JsonHelper.Deserialize<TutorialGetInitAvatar.Avatar[]>(texts[names[6]]);
		masterSerialCodes = JsonHelper.Deserialize<CodeRecord[]>(texts[names[7]]);
		masterInvitationCodes = JsonHelper.Deserialize<CodeRecord[]>(texts[names[8]]);

		if (File.Exists(savePath))
		{
			// 前回のユーザーを読み込む (ダミーサーバーのデータは保存される)
			user = JsonConvert.DeserializeObject<UserRecord>(File.ReadAllText(savePath), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
			// Deserialization makes myCar an object separate from the entries in cars. It is
			// relinked to the matching car so that a change through one is seen through the other.
			user.myCar = user.myCar != null ? user.cars.Find(c => c.possession.have_id == user.myCar.possession.have_id) : null;
		}
		else
		{
			// Only a new user receives the master presents; a loaded user keeps its saved present
			// box.
			foreach (var p in masterPresents)
			{
				AddPresent(p.object_type, p.object_id, p.num, p.name_id, p.icon_path);
			}
		}
		isReady = true;
	}

	public void Save()
	{
		// Nothing is written before loading finishes, so a half-built user never overwrites the
		// saved file.
		if (isReady)
		{
			File.WriteAllText(savePath, JsonHelper.Serialize(user));
		}
	}

	public int NewId()
	{
		// Ids come from a counter stored in the user, so they stay unique across saves. Presents,
		// parts and temporary ids all share this one sequence.
		return ++user.lastId;
	}

	public static string Now()
	{
		// Fixed-width UTC text; callers slice it and compare it as a string.
		return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
	}

	public static T Copy<T>(object o)
	{
		// Deep copy by JSON round trip. Only fields the serializer writes survive, and the target
		// type may differ from the source.
		return JsonHelper.Deserialize<T>(JsonHelper.Serialize(o));
	}

	public void AddPresent(int objectType, int objectId, int num, string nameId, string iconPath)
	{
		var p = new PresentRecord { present_no = NewId(), object_type = objectType, object_id = objectId, num = num, name_id = nameId, icon_path = iconPath, obtained_date = Now() };
		user.presents.Add(p);
	}

	public Car.PartsSlot.Parts NewParts(int partsId)
	{
		var rec = Array.Find(masterParts, r => r.id == partsId);
		if (rec == null)
		{
			return null;
		}
		// Master values are copied into a plain Parts with a new possession, so each grant gets
		// its own have_id. An unknown parts id returns null.
		var parts = Copy<Car.PartsSlot.Parts>(rec);
		parts.possession = new Car.PartsSlot.Parts.Possession { have_id = NewId(), level = 1, kyoka_do_next = settings.kyoka_next, activate_time = rec.activate_time, get_date = Now() };
		return parts;
	}

	public int Count(ItemType type)
	{
		return user.itemList.FindAll(i => i.type == type).Count;
	}

	public bool Take(ItemType type, int num)
	{
		// Checked first so a short count removes nothing.
		if (Count(type) < num)
		{
			return false;
		}
		for (int i = 0; i < num; i++)
		{
			user.itemList.Remove(user.itemList.Find(it => it.type == type));
		}
		return true;
	}
}
