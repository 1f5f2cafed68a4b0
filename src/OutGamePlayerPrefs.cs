/*
 * Persists out-of-game settings as typed static properties over the service-level playerPrefs
 * store: sort choices per list screen, notification toggles, volumes, graphics options and backup
 * flags. Most properties route through a small set of private get/set helpers. Those helpers store
 * enums, bools, ints and uints as ints and floats as floats, and fall back to a per-property
 * default when a key is absent. The nested SortClass and PartsSortClass build the two or three
 * keys a list screen needs from a prefix string, so each screen keeps its own sort, order and
 * category. Writes skip the store when the same value is already saved.
 */
using UnityEngine;
using System;


public class OutGamePlayerPrefs
{
	//各ソート種別ごとのデフォルト値
	public const PlayerDataScript.GarageCarSort defaultGarageCarSort = PlayerDataScript.GarageCarSort.RacingPoint;
	public const PlayerDataScript.SortOrder defaultSortOrder = PlayerDataScript.SortOrder.Descending;
	public const PlayerDataScript.GarageCarSort defaultSellCarSort = PlayerDataScript.GarageCarSort.RacingPoint;
	public const PlayerDataScript.GarageCarSort defaultBuyCarSort = PlayerDataScript.GarageCarSort.Rarity;
	public const PlayerDataScript.GarageCarSort defaultExchangeCarSort = PlayerDataScript.GarageCarSort.Rarity;
	public const PlayerDataScript.PartsSort defaultPartsSort = PlayerDataScript.PartsSort.CorrectionValue;
	public const PlayerDataScript.PartsPowerUpCategory defaultPartsCategory = PlayerDataScript.PartsPowerUpCategory.All;
	public const PlayerDataScript.PlayerSort defaultPlayerSort = PlayerDataScript.PlayerSort.LastLogin;
	public const PlayerDataScript.TeamSort defaultTeamSort = PlayerDataScript.TeamSort.Level;

	//その他の初期値
	private const int defaultSoundVolume = 100;
	/// <summary>
	/// Fallback for all five notification toggles, so each reads as on until a value is stored.
	/// </summary>
	private const bool defaultNotification = true;
	public const RaceUIScript.DistanceUnit defaultDistanceUnit = RaceUIScript.DistanceUnit.Meter;

	/// <summary>
	/// 各ソート種別ごとのSortClass
	/// </summary>
	public static SortClass<PlayerDataScript.GarageCarSort> garageCar = new SortClass<PlayerDataScript.GarageCarSort>("GarageCar",PlayerDataScript.GarageCarSort.RacingPoint);
	/// <summary>
	/// Each instance owns its own key pair. For example, prefix "CarBoxCar" reads and writes
	/// "CarBoxCarSort" and "CarBoxCarSortOrder", so two instances given the same prefix would share
	/// one setting.
	/// </summary>
	public static SortClass<PlayerDataScript.GarageCarSort> carboxCar = new SortClass<PlayerDataScript.GarageCarSort>("CarBoxCar",PlayerDataScript.GarageCarSort.RacingPoint);
	public static SortClass<PlayerDataScript.GarageCarSort> carboxSwapCarBox = new SortClass<PlayerDataScript.GarageCarSort>("CarSwapCarBox",PlayerDataScript.GarageCarSort.RacingPoint);
	public static SortClass<PlayerDataScript.GarageCarSort> carboxSwapGarage = new SortClass<PlayerDataScript.GarageCarSort>("CarSwapGarage",PlayerDataScript.GarageCarSort.RacingPoint);
	public static SortClass<PlayerDataScript.GarageCarSort> gradeUpCar = new SortClass<PlayerDataScript.GarageCarSort>("GradeUpCar",PlayerDataScript.GarageCarSort.RacingPoint);
	public static SortClass<PlayerDataScript.GarageCarSort> sellCar = new SortClass<PlayerDataScript.GarageCarSort>("SellCar",PlayerDataScript.GarageCarSort.GotDate);
	public static SortClass<PlayerDataScript.GarageCarSort> buyCar = new SortClass<PlayerDataScript.GarageCarSort>("BuyCar",PlayerDataScript.GarageCarSort.Rarity);
	public static SortClass<PlayerDataScript.GarageCarSort> exchangeCar = new SortClass<PlayerDataScript.GarageCarSort>("ExchangeCar",PlayerDataScript.GarageCarSort.Rarity);
	public static SortClass<PlayerDataScript.GarageCarSort> battleCar = new SortClass<PlayerDataScript.GarageCarSort>("BattleCar",PlayerDataScript.GarageCarSort.RacingPoint);
	
	/// <summary>
	/// The "2" option is appended after "Sort", giving keys such as "SlotPartsSort2". The order key
	/// takes no option and stays "SlotPartsSortOrder". Only baseParts and partsList pass a category
	/// key; the others read Category as All.
	/// </summary>
	public static PartsSortClass slotParts = new PartsSortClass("SlotParts",null,"2");
	public static PartsSortClass baseParts = new PartsSortClass("BaseParts","BaseCategory","2");
	public static PartsSortClass materialParts = new PartsSortClass("MaterialParts",null,"2");
	public static PartsSortClass sellParts = new PartsSortClass("SellParts",null,"2");
	/// <summary>
	/// No option is passed here, so the sort key is plain "PartsListSort".
	/// </summary>
	public static PartsSortClass partsList = new PartsSortClass("PartsList","PartsListCategory");

	/// <summary>
	/// Player and team lists use the same SortClass with their own enums. The type argument must be
	/// an enum because reads go through the Enum.IsDefined helper.
	/// </summary>
	public static SortClass<PlayerDataScript.PlayerSort> friend = new SortClass<PlayerDataScript.PlayerSort>("Friend",PlayerDataScript.PlayerSort.LastLogin);
	public static SortClass<PlayerDataScript.PlayerSort> friendBattle = new SortClass<PlayerDataScript.PlayerSort>("FriendBattle",PlayerDataScript.PlayerSort.LastLogin);
	public static SortClass<PlayerDataScript.PlayerSort> teamMember = new SortClass<PlayerDataScript.PlayerSort>("TeamMember",PlayerDataScript.PlayerSort.LastLogin);
	public static SortClass<PlayerDataScript.TeamSort> teamSearch = new SortClass<PlayerDataScript.TeamSort>("TeamSearch",PlayerDataScript.TeamSort.Level);


	/// <summary>
	/// ソートとその並び順を記録しておくためのクラス
	/// </summary>
	public class SortClass<Type>
	{
		/// <summary>
		/// Full key strings are built once in the constructor; the prefix itself is not kept.
		/// </summary>
		string keySort;
		string keyOrder;
		/// <summary>
		/// Returned by Sort when the key is missing or holds an int outside the enum.
		/// </summary>
		Type defaultSort;

		public SortClass(string prefix, Type default_sort)
		{
			this.keySort = prefix + "Sort";
			this.keyOrder = prefix + "SortOrder";
			this.defaultSort = default_sort;
		}
		/// <summary>
		/// Same as the two-argument form, but the option text is appended to the sort key only, not
		/// to the order key.
		/// </summary>
		public SortClass(string prefix, Type default_sort,string option)
		{
			this.keySort = prefix + "Sort"+option;
			this.keyOrder = prefix + "SortOrder";
			this.defaultSort = default_sort;
		}
		public Type Sort
		{
			get
			{
				// The explicit type argument selects the generic enum helper rather than the int
				// or bool overloads.
				return OutGamePlayerPrefs.getPlayerPrefsValue<Type>(this.keySort, this.defaultSort);
			}
			set
			{
				// Stored as the enum's int value via Convert.ToInt32; setting the already-stored
				// value causes no write.
				OutGamePlayerPrefs.setPlayerPrefsValue<Type>(this.keySort, value);
			}
		}
		public PlayerDataScript.SortOrder Order
		{
			get
			{
				// Order has no per-instance default: a missing or unknown stored value reads as
				// Descending.
				return OutGamePlayerPrefs.getPlayerPrefsValue<PlayerDataScript.SortOrder>(this.keyOrder, PlayerDataScript.SortOrder.Descending);
			}
			set
			{
				OutGamePlayerPrefs.setPlayerPrefsValue<PlayerDataScript.SortOrder>(this.keyOrder, value);
			}
		}
	}



	/// <summary>
	/// パーツソートとその並び順、カテゴリを記録しておくためのクラス
	/// </summary>
	public class PartsSortClass : SortClass<PlayerDataScript.PartsSort>
	{
		/// <summary>
		/// Null or empty means this list has no stored category.
		/// </summary>
		string keyCategory;

		public PartsSortClass(string prefix,string key_category)
			: base(prefix, PlayerDataScript.PartsSort.CorrectionValue)
		{
			this.initCategory(key_category);
		}
		public PartsSortClass(string prefix, string key_category, string option)
			: base(prefix, PlayerDataScript.PartsSort.CorrectionValue, option)
		{
			this.initCategory(key_category);
		}
		private void initCategory(string key_category)
		{
			this.keyCategory = key_category;
		}
		public PlayerDataScript.PartsPowerUpCategory Category
		{
			get
			{
				// Without a category key the getter yields All and reads nothing from the store.
				if (string.IsNullOrEmpty(this.keyCategory)) return PlayerDataScript.PartsPowerUpCategory.All;
				return OutGamePlayerPrefs.getPlayerPrefsValue<PlayerDataScript.PartsPowerUpCategory>(this.keyCategory, PlayerDataScript.PartsPowerUpCategory.All);
			}
			set
			{
				// Writes are dropped when there is no category key, so setting Category on such an
				// instance has no effect.
				if (!string.IsNullOrEmpty(this.keyCategory)) OutGamePlayerPrefs.setPlayerPrefsValue<PlayerDataScript.PartsPowerUpCategory>(this.keyCategory, value);
			}
		}
	}

	private const string keyKnowledgeFlags = "KnowledgeFlags";
	private const string keyRankingAccess = "RankingAccess";
	private const string keyTapjoyAccess = "TapjoyAccess";

	public static uint knowledgeFlags
	{
		get
		{
			// The 0u literal picks the uint overload, which reads an int and converts it with
			// Convert.ToUInt32. A stored negative int makes that conversion throw
			// OverflowException.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyKnowledgeFlags, 0u);
		}
		set
		{
			// Goes through Convert.ToInt32, so a value above int.MaxValue throws OverflowException
			// instead of being saved.
			OutGamePlayerPrefs.setPlayerPrefsValue<uint>(keyKnowledgeFlags, value);
		}
	}

	/// <summary>
	/// ランキングを開いたことがあるか（PlayerPrefs）
	/// </summary>
	public static bool rankingAccess
	{
		get
		{
			// The bool literal selects the bool overload, so any stored nonzero int reads as true.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyRankingAccess, false);
		}
		set
		{
			// Saved as 1 for true and 0 for false.
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyRankingAccess, value);
		}
	}

	/// <summary>
	/// Tapjoyを開いたことがあるか（PlayerPrefs）
	/// </summary>
	public static bool tapjoyAccess
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyTapjoyAccess, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyTapjoyAccess, value);
		}
	}

	/// <summary>
	/// SEの音量（PlayerPrefs）
	/// </summary>
	private const string keySoundVolumeSE = "SoundVolumeSE";

	public static int soundVolumeSE
	{
		get
		{
			// Defaults to 100 when unset. No range clamp is applied on read or write, so any
			// stored int is returned as is.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keySoundVolumeSE, defaultSoundVolume);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<int>(keySoundVolumeSE, value);
		}
	}

	/// <summary>
	/// BGMの音量（PlayerPrefs）
	/// </summary>
	private const string keySoundVolumeBGM = "SoundVolumeBGM";

	public static int soundVolumeBGM
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keySoundVolumeBGM, defaultSoundVolume);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<int>(keySoundVolumeBGM, value);
		}
	}

	/// <summary>
	/// ガソリンMAX通知設定（PlayerPrefs）
	/// </summary>
	private const string keyNotificationGasoline = "NotificationGasoline";
	public static bool notificationGasoline
	{
		get
		{
			// Like the other notification toggles, reads as true until a value is stored.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyNotificationGasoline, defaultNotification);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyNotificationGasoline, value);
		}
	}

	/// <summary>
	/// ログインボーナス通知設定（PlayerPrefs）
	/// </summary>
	private const string keyNotificationLogin = "NotificationLogin";
	public static bool notificationLogin
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyNotificationLogin, defaultNotification);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyNotificationLogin, value);
		}
	}

	/// <summary>
	/// ボス戦開催通知（ネクストカー）（PlayerPrefs）
	/// </summary>
	private const string keyNotificationBossBattle = "NotificationBossBattle";
	public static bool notificationBossBattle
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyNotificationBossBattle, defaultNotification);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyNotificationBossBattle, value);
		}
	}

	/// <summary>
	/// ボス戦開催通知（昨日のボス）（PlayerPrefs）
	/// </summary>
	private const string keyNotificationBossBattle2 = "NotificationBossBattle2";
	public static bool notificationBossBattle2
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyNotificationBossBattle2, defaultNotification);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyNotificationBossBattle2, value);
		}
	}

	/// <summary>
	/// PUSH通知設定（PlayerPrefs）
	/// </summary>
	private const string keyNotificationPush = "NotificationPush";
	public static bool notificationPush
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyNotificationPush, defaultNotification);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyNotificationPush, value);
		}
	}
	/// <summary>
	/// Lets callers tell "never chosen" apart from an explicit true, since notificationPush reads
	/// true in both cases.
	/// </summary>
	public static bool hasNotificationPush()
	{
		return OutGamePlayerPrefs.hasPlayerPrefs(keyNotificationPush);
	}

	/// <summary>
	/// 距離の単位（PlayerPrefs）
	/// </summary>
	private const string keyDistanceUnit = "DistanceUnit";
	public static RaceUIScript.DistanceUnit distanceUnit
	{
		get
		{
			// An int stored for this key that is not a DistanceUnit member reads back as Meter.
			return OutGamePlayerPrefs.getPlayerPrefsValue<RaceUIScript.DistanceUnit>(keyDistanceUnit, defaultDistanceUnit);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<RaceUIScript.DistanceUnit>(keyDistanceUnit, value);
		}
	}

	/// <summary>
	/// アバターの読み込みをスキップする設定（PlayerPrefs）
	/// </summary>
	private const string keySkipLoadAvatar = "SkipLoadAvatar";
	public static bool skipLoadAvatar
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keySkipLoadAvatar, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keySkipLoadAvatar, value);
		}
	}

	/// <summary>
	/// 利用規約同意・初回ダウンロード関連（PlayerPrefsでの保存は廃止）
	/// </summary>
	private const string keyAcceptedTermsOfService = "acceptedTOS";
	public static bool acceptedTermsOfService
	{
		get
		{
			// Fixed results: reads return true and writes are discarded, so nothing here touches
			// the store.
			return true;
		}
		set
		{ }
	}

	private const string keyNeedInitialDownload = "needInitialDownload";
	public static bool needInitialDownload
	{
		get
		{
			// Likewise fixed: reads return false and the setter stores nothing.
			return false;
		}
		set { }
	}

	/// <summary>
	/// Googleサービスのサインアウト（PlayerPrefs）
	/// </summary>
	private const string keyGoogleServiceSignout = "GoogleServiceSignout";

	public static bool googleServiceSignout
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyGoogleServiceSignout, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyGoogleServiceSignout, value);
		}
	}

	/// <summary>
	/// ゲームプレイ動画のシェア設定（PlayerPrefs）
	/// </summary>
	private const string keyShareGamePlay = "ShareGamePlay";

	public static bool shareGamePlay
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyShareGamePlay, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyShareGamePlay, value);
		}
	}

	public static bool partsPowerUpAutoSelect
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyPartsPowerUpAutoSelect, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyPartsPowerUpAutoSelect, value);
		}
	}
	public static bool partsPowerUpAutoSelectSize
	{
		get
		{
			// Unlike partsPowerUpAutoSelect, this one reads as true when unset.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyPartsPowerUpAutoSelectSize, true);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyPartsPowerUpAutoSelectSize, value);
		}
	}
	public static bool showBattleAds
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyShowBattleAds, true);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyShowBattleAds, value);
		}
	}

	/// <summary>
	/// These constants can sit below the properties that use them, because const fields are
	/// resolved at compile time and declaration order in the class does not matter.
	/// </summary>
	private const string keyPartsPowerUpAutoSelect = "PartsPowerUpAutoSelect";
	private const string keyPartsPowerUpAutoSelectSize = "PartsPowerUpAutoSelectSize";

	public static bool headLight
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyHeadLight, true);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyHeadLight, value);
		}
	}

	public static bool tailLampBlur
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyTailLampBlur, true);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyTailLampBlur, value);
		}
	}

	private const string keyShowBattleAds = "ShowBattleAds";
	private const string keyHeadLight = "HeadLightEffect";
	private const string keyTailLampBlur = "TailLampBlurEffect";

	public static int resolution
	{
		get
		{
			// Defaults to 0 when unset; the int overload returns whatever int is stored,
			// unchanged.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyResolution, 0);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<int>(keyResolution, value);
		}
	}

	public static float resolutionRatio
	{
		get
		{
			// The float literal selects the float overload, which reads with GetFloat rather than
			// GetInt.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyResolutionRatio, 1.0f);
		}
		set
		{
			// With no type argument, overload resolution prefers the non-generic float setter. The
			// generic one would pass the ratio through Convert.ToInt32 and lose the fraction.
			OutGamePlayerPrefs.setPlayerPrefsValue(keyResolutionRatio, value);
		}
	}

	private const string keyResolution = "Resolution";
	private const string keyResolutionRatio = "ResolutionRatio";

	public static bool raceStartVideoQualityConfirm
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyRaceStartVideoQualityConfirm, true);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyRaceStartVideoQualityConfirm, value);
		}
	}

	private const string keyRaceStartVideoQualityConfirm = "RaceStartVideoQualityConfirm";
	private const string keyInitialCloudBackup = "InitialCloudBackup";
	private const string keyCloudBackup = "CloudBackup";

	public static bool initialCloudBackup
	{
		get
		{
			// Both backup flags read as false until written.
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyInitialCloudBackup, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyInitialCloudBackup, value);
		}
	}

	public static bool cloudBackup
	{
		get
		{
			return OutGamePlayerPrefs.getPlayerPrefsValue(keyCloudBackup, false);
		}
		set
		{
			OutGamePlayerPrefs.setPlayerPrefsValue<bool>(keyCloudBackup, value);
		}
	}

	/// <summary>
	/// 以下は互換性のため保持していたセーブキー（PlayerPrefs）
	/// </summary>
	private const string keySlotPartsSortObsolete = "SlotPartsSort";
	private const string keyBasePartsSortObsolete = "BasePartsSort";
	private const string keyMaterialPartsSortObsolete = "MaterialPartsSort";
	private const string keySellPartsSortObsolete = "SellPartsSort";

	/// <summary>
	/// Deletes the four suffix-less part sort keys. The live PartsSortClass sort keys carry the "2"
	/// suffix (e.g. "SlotPartsSort2"), and the order keys such as "SlotPartsSortOrder" differ too,
	/// so neither is removed. "PartsListSort" is also not in this list.
	/// </summary>
	public static void CleaanUpObsoleteKeys()
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		prefs.DeleteKey(keySlotPartsSortObsolete);
		prefs.DeleteKey(keyBasePartsSortObsolete);
		prefs.DeleteKey(keyMaterialPartsSortObsolete);
		prefs.DeleteKey(keySellPartsSortObsolete);
	}


	/// <summary>
	/// Enum用
	/// </summary>
	private static T getPlayerPrefsValue<T>( string key, T defaultValue )
	{
		// For enums only: Enum.IsDefined needs an enum type, so a non-enum T would throw
		// ArgumentException. A stored int matching no member, such as 99 for an enum with members
		// 0 to 3, returns defaultValue instead of an undefined enum value.
		var prefs = GARRIREXRacing.service.playerPrefs;
		if( prefs.HasKey( key ) ) {
			int intval = prefs.GetInt( key );
			if( Enum.IsDefined( typeof( T ), intval ) ) {
				return (T)Enum.ToObject( typeof( T ), intval );
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// int用
	/// </summary>
	private static int getPlayerPrefsValue( string key, int defaultValue )
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		if( prefs.HasKey( key ) ) {
			// No validation is done: whatever int is stored is returned.
			return prefs.GetInt( key );
		}
		return defaultValue;
	}

	private static uint getPlayerPrefsValue( string key, uint defaultValue )
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		if( prefs.HasKey( key ) ) {
			int val = prefs.GetInt( key );
			// Throws OverflowException when the stored int is negative.
			return Convert.ToUInt32( val );
		}
		return defaultValue;
	}

	/// <summary>
	/// bool用
	/// </summary>
	private static bool getPlayerPrefsValue( string key, bool defaultValue )
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		if( prefs.HasKey( key ) ) {
			int val = prefs.GetInt( key );
			// Convert.ToBoolean maps 0 to false and any other int, negatives included, to true.
			return Convert.ToBoolean( val );
		}
		return defaultValue;
	}

	/// <summary>
	/// float用
	/// </summary>
	private static float getPlayerPrefsValue( string key, float defaultValue )
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		if( prefs.HasKey( key ) ) {
			// Pairs with the float setter's SetFloat writes; the int-based helpers never touch
			// these keys.
			float val = prefs.GetFloat( key );
			return val;
		}
		return defaultValue;
	}

	private static void setPlayerPrefsValue<T>( string key, T val )
	{
		// Converts enums, bools, ints and uints to int: a bool becomes 1 or 0, an enum its
		// underlying value. A uint above int.MaxValue throws here, before anything is written.
		int num = Convert.ToInt32( val );
		var prefs = GARRIREXRacing.service.playerPrefs;
		// HasKey is checked first so a missing key always gets written. An equal stored int
		// returns early, so repeated sets of the same value do no write.
		if( prefs.HasKey( key ) && prefs.GetInt( key ) == num ) {
			return;
		}
		GARRIREXRacing.service.playerPrefs.SetInt( key, num );
	}

	private static void setPlayerPrefsValue( string key, float val )
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		// Exact float equality: any difference, however small, triggers a write.
		if( prefs.HasKey( key ) && prefs.GetFloat( key ) == val ) {
			return;
		}
		GARRIREXRacing.service.playerPrefs.SetFloat( key, val );
	}

	private static bool hasPlayerPrefs( string key )
	{
		var prefs = GARRIREXRacing.service.playerPrefs;
		// Reports only whether the key exists, whatever value it holds.
		return prefs.HasKey( key );
	}
}
