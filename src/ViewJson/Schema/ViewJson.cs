namespace ViewJson.Schema
{
	//parts_powerup
	public class PartsPowerUpResult {
        /// <summary>
        /// ステータスコード
        /// </summary>
        public int status;
        /// <summary>
        /// きょうかどレベルーアップで使用した きょうかど
        /// </summary>
        public int kyoka_do;
        /// <summary>
        /// きょうかドキャンペーンボーナスで獲得した きょうかど
        /// </summary>
        public int bonus_kyoka_do;
        /// <summary>
        /// きょうかドキャンペーンの獲得した量
        /// </summary>
        public int campaign_kyoka_do;
        /// <summary>
        /// ガレージヘッダー
        /// </summary>
        public GarageHeader garage_header;
        /// <summary>
        /// きょうかドキャンペーンの詳細情報
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<string, object> parts_power_up_campaign;
        /// <summary>
        /// 強化対象パーツ
        /// </summary>
        public Parts before = new Parts ();
        /// <summary>
        /// 強化後の済みのパーツ
        /// </summary>
        public Parts   after = new Parts ();

        /// <summary>
        /// パーツ情報
        /// </summary>
        public class Parts {
            /// <summary>
            /// パーツ ID
            /// </summary>
            public int   id;
            /// <summary>
            /// パーツ種類
            /// </summary>
            public int   type;
            /// <summary>
            /// パーツサイズ
            /// </summary>
            public int   size;
            /// <summary>
            /// 最大レベル
            /// </summary>
            public int   max_level;
            /// <summary>
            /// レア度
            /// </summary>
            public int   rarity;
            /// <summary>
            /// パーツ名 ID
            /// </summary>
            public string name_id;
            /// <summary>
            /// パーツアイコン
            /// </summary>
            public string icon_path;
            /// <summary>
            /// 馬力
            /// </summary>
            public int   power;
            /// <summary>
            /// 操作性
            /// </summary>
            public int   handling;
            /// <summary>
            /// 加速性
            /// </summary>
            public int   dash;
            /// <summary>
            /// ナイトロスピード
            /// </summary>
            public int   nitro_level;
            /// <summary>
            /// 燃費
            /// </summary>
            public int   fuel_cost;
            /// <summary>
            /// 所持 ID
            /// </summary>
            public int   have_id;
            /// <summary>
            /// パーツレベル
            /// </summary>
            public int   level;
            /// <summary>
            /// きょうかど
            /// </summary>
            public int   kyoka_do;
            /// <summary>
            /// きょうかどレベルアップ次のきょうど
            /// </summary>
            public int kyoka_do_next;
            /// <summary>
            /// 使用中の車の所持 ID
            /// </summary>
            public int   set_car_have_id;
            /// <summary>
            /// 使用中の車の名前ID
            /// </summary>
            public string set_car_name_id;
            /// <summary>
            /// パーツアップグレードID
            /// </summary>
            public int   size_up_parts_id;
            /// <summary>
            /// お気に入りに登録しているか
            /// </summary>
            public bool   favorite_flag;
            /// <summary>
            /// 種類
            /// </summary>
            public int kind;
        }
    }

    // プレゼントボックス
    public class PresentBox {
        /// <summary>
        /// メール数
        /// </summary>
        public int num;
        /// <summary>
        /// category is kept as a string, so any value the server sends passes through without a
        /// check.
        /// </summary>
        public string category;
        /// <summary>
        /// ページ番号
        /// </summary>
        public int page;
        /// <summary>
        /// 最大ページ数
        /// </summary>
        public int page_max;
        /// <summary>
        /// items stays null, not an empty array, when the key is absent, so loops over it need a
        /// null check.
        /// </summary>
        public Item[] items;

        /// <summary>
        /// This type is separate from PresentBoxReceivedInfo.Item despite the shared name. It adds
        /// present_id and has no receive_date, so the two cannot be used in place of each other.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// プレゼント ID
            /// </summary>
            public int present_id;
            /// <summary>
            /// This num belongs to the item and is distinct from PresentBox.num, which is
            /// documented as the mail count.
            /// </summary>
            public int num;
            public string name_id;
            public string icon_path;
            public string setumei_id;
            public string setumei;
            /// <summary>
            /// yyyy-MM-dd HH:mm:ss 形式
            /// </summary>
            public string get_date;
        }
    }

    public class PresentBoxReceiveFail
    {
        /// <summary>
        /// ignore_items is null when the key is absent. Each entry carries only a name id, with no
        /// count or icon.
        /// </summary>
        public IgnoreItem[] ignore_items;

        public class IgnoreItem
        {
            public string name_id;
        }
    }

    // 受け取り済みアイテム一覧
    public class PresentBoxReceivedInfo
    {
        public string category;
        /// <summary>
        /// ページ番号
        /// </summary>
        public int page;
        /// <summary>
        /// 最大ページ数
        /// </summary>
        public int page_max;
        /// <summary>
        /// items is null, not empty, when the key is missing from the response.
        /// </summary>
        public Item[] items;

        /// <summary>
        /// This type has no present_id, so a received entry cannot be matched back to a
        /// PresentBox.Item by id.
        /// </summary>
        public class Item
        {
            public string name_id;
            public string icon_path;
            public string setumei_id;
            public string setumei;
            public int num;
            /// <summary>
            /// yyyy-MM-dd HH:mm:ss 形式
            /// </summary>
            public string get_date;
            /// <summary>
            /// yyyy-MM-dd HH:mm:ss 形式
            /// </summary>
            public string receive_date;
        }
    }

    public class CarSynthesisBaseSelect {
        public int coin;
        /// <summary>
        /// sort and sort_order are plain strings here, unlike the enum-typed sort fields in
        /// SalePartsSelect, so any text the server sends is accepted unchanged and nothing checks
        /// it.
        /// </summary>
        public string sort;
        public string sort_order;
        /// <summary>
        /// maker_id is null when the key is absent, so guard it before iterating.
        /// </summary>
        public int[] maker_id;
        public Car[] cars;
        public class Car {
            public int have_id;
            public int aichaku;
            public int aichaku_xp;
            public int aichaku_next_xp;
            /// <summary>
            /// The cost sits on each car in this type, while CarSynthesisMaterialSelect keeps a
            /// single use_coin at the top level.
            /// </summary>
            public int use_coin;
            public bool mycar;
            public string name_id;
            public string maker_name_id;
            public string icon_path;
            public int rarity;
            public int rp;
            public int system;
            public int used_slot_size;
            public int total_slot_size;
            public bool favorite_flag;
            public int grade_up_car_id;
        }
    }

    public class CarSynthesisMaterialSelect {
        public int coin;
        /// <summary>
        /// This use_coin is one value for the whole response, unlike the per-car use_coin in
        /// CarSynthesisBaseSelect.Car.
        /// </summary>
        public int use_coin;
        public Car[] cars;
        public class Car {
            public int have_id;
            public int aichaku;
            public int aichaku_xp;
            public int aichaku_next_xp;
            public string name_id;
            public string maker_name_id;
            public string icon_path;
            public int rarity;
            public int rp;
            public int system;
            public int used_slot_size;
            public int total_slot_size;
            public bool favorite_flag;
            public int grade_up_car_id;
            public bool mycar;
		}
	}

    // 車合成リザルト情報
    public class CarSynthesisResult {
        public GarageHeader garage_header;
        public Car before;
        /// <summary>
        /// Unlike PartsPowerUpResult, before and after have no initializer here, so each stays null
        /// when the response leaves the key out; check for null before reading either.
        /// </summary>
        public Car after;

        /// <summary>
        /// Holds the stat values and per-slot sizes that the selection screens' Car types lack.
        /// Each field keeps its default of 0, false or null when its key is absent.
        /// </summary>
        public class Car {
            public int aichaku;
            public int aichaku_xp;
            public int aichaku_next_xp;
            public string name_id;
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
            /// <summary>
            /// エンジンスロットサイズ
            /// </summary>
            public int engine_slot_size;
            /// <summary>
            /// ミッションスロットサイズ
            /// </summary>
            public int transmission_slot_size;
            /// <summary>
            /// タイヤスロットサイズ
            /// </summary>
            public int tire_slot_size;
            /// <summary>
            /// ナイトロスロットサイズ
            /// </summary>
            public int nitro_slot_size;
            /// <summary>
            /// ECUスロットサイズ
            /// </summary>
            public int ecu_slot_size;
            /// <summary>
            /// 未使用1スロットサイズ
            /// </summary>
            public int free1_slot_size;
            /// <summary>
            /// 未使用2スロットサイズ
            /// </summary>
            public int free2_slot_size;
            /// <summary>
            /// 最大カラーリング数
            /// </summary>
            public int max_color;
            /// <summary>
            /// 最大ウイング数
            /// </summary>
            public int max_wing;
            /// <summary>
            /// 最大エアロ数
            /// </summary>
            public int max_aero;
            /// <summary>
            /// お気に入りに登録しているか
            /// </summary>
            public bool   favorite_flag;
            /// <summary>
            /// 次のグレードアップ車
            /// </summary>
            public int grade_up_car_id;
        }
    }

    //dress_up_car_index
    public class DressUpInfo
    {
        /// <summary>
        /// 登録できるカラー一覧
        /// </summary>
        public int[] colors;
        /// <summary>
        /// 登録できるホイール情報
        /// </summary>
        public WheelInfo[] wheels;
        /// <summary>
        /// ホイールオフセット、ホイールキャンバーが調整可能か
        /// </summary>
        public bool wheel_adjust_available;
        /// <summary>
        /// 登録できるドレスアップのカテゴリ
        /// </summary>
        public DressUpInfos[] dress_up_infos;
        /// <summary>
        /// 現在ドレスアップ中の車ID
        /// </summary>
        public int dress_up_car_id;
        /// <summary>
        /// ドレスアップ中の車のカラー
        /// </summary>
        public int color_index;
        /// <summary>
        /// ドレスアップ中の車のウイングエアロ
        /// </summary>
        public int wing_aero_index;
        /// <summary>
        /// ドレスアップ中の車車高
        /// </summary>
        public int vehicle_height_level;
        /// <summary>
        /// ドレスアップ中の車フロントホイールオフセット
        /// </summary>
        public int front_wheel_offset_level;
        /// <summary>
        /// ドレスアップ中の車フロントホイールキャンバー
        /// </summary>
        public int front_camber_angle_level;
        /// <summary>
        /// ドレスアップ中の車リアホイールオフセット
        /// </summary>
        public int rear_wheel_offset_level;
        /// <summary>
        /// ドレスアップ中の車リアホイールキャンバー
        /// </summary>
        public int rear_camber_angle_level;
        /// <summary>
        /// 削除するステッカーのID
        /// -1 はステッカー削除しないという表現になる
        /// </summary>
        public int remove_sticker = -1;

        /// <summary>
        /// is_set reads as false whenever the key is missing, just as a real false value would.
        /// </summary>
        public class WheelInfo{
            public bool is_set;
            public string maker_icon_path;
            public string logo_path;
            public string icon_path;
            public int id;
        }

        /// <summary>
        /// Despite the plural name, this class describes one entry; the dress_up_infos array above
        /// holds a list of them.
        /// </summary>
        public class DressUpInfos{
            public int car_id;
            /// <summary>
            /// レア度
            /// </summary>
            public int rarity;
            /// <summary>
            /// 3Dモデルのファイルナンバ
            /// </summary>
            public int model_id;
            /// <summary>
            /// 3Dモデルのサブナンバ
            /// </summary>
            public int model_sub_id;
            /// <summary>
            /// 最大カラーリング数
            /// 0 からなので 10 の場合は 0-9
            /// </summary>
            public int max_color_num;
            /// <summary>
            /// ウイング数最大
            /// 0 からなので 10 の場合は 0-9
            /// </summary>
            public int max_wing_num;
            /// <summary>
            /// エアロウイング数最大
            /// 0 からなので 10 の場合は 0-9
            /// </summary>
            public int max_aero_num;
            /// <summary>
            /// ネオン数最大
            /// 0 からなので 10 の場合は 0-9
            /// </summary>
            public int max_neon_num;
            /// <summary>
            /// ホイール交換可能かどうか
            /// </summary>
            public bool is_change_wheel;
            /// <summary>
            /// ネオン交換可能かどうか
            /// </summary>
            public bool is_change_neon;
            /// <summary>
            /// ステッカー貼れるかどうか
            /// </summary>
            public bool is_change_sticker;
            /// <summary>
            /// 車高調整の範囲最大
            /// </summary>
            public int vehicle_height_max;
            /// <summary>
            /// 車高調整の範囲最小
            /// </summary>
            public int vehicle_height_min;
            /// <summary>
            /// ホイールオフセットの範囲最大
            /// </summary>
            public int wheel_offset_max;
            /// <summary>
            /// ホイールオフセットの範囲最小
            /// </summary>
            public int wheel_offset_min;
            /// <summary>
            /// ホイールキャンバーの調整可能範囲最大
            /// </summary>
            public int camber_angle_max;
            /// <summary>
            /// ホイールキャンバーの調整可能範囲最小
            /// </summary>
            public int camber_angle_min;
        }
    }

    /// <summary>
    /// Only coin and medal are bound. Newtonsoft ignores unmatched keys by default, so any other
    /// keys in the response are dropped silently.
    /// </summary>
    public class SaleTop {
        public int coin;
        public int medal;
    }

    public class SalePartsSelect {
        public int coin;
        public int sale_coin;
        /// <summary>
        /// These three fields use enum types from PlayerDataScript, so each incoming value has to
        /// map onto a member of those enums; renaming or renumbering a member changes how received
        /// values are read.
        /// </summary>
        public PlayerDataScript.PartsPowerUpCategory category;
        public PlayerDataScript.PartsSort sort;
        public PlayerDataScript.SortOrder sort_order;
        public bool no_sellable_item;
        public int selected_num;
        public Parts[] parts;
        public class Parts{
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
            public bool is_selected;
            public int have_id;
            public int level;
            public int kyoka_do;
            public int kyoka_do_next;
            public int set_car_have_id;
            public string set_car_name_id;
            /// <summary>
            /// sale_price is per part, while sale_coin on the enclosing type is a separate
            /// top-level value.
            /// </summary>
            public int sale_price;
            public int size_up_parts_id;
            public bool favorite_flag;
            public int kind;
        }
    }

    /// <summary>
    /// These three names match fields in SalePartsSelect. is_selected here is a single flag,
    /// whereas SalePartsSelect carries is_selected on each part.
    /// </summary>
    public class SalePartsSelectChanged {
        public int selected_num;
        public int sale_coin;
        public bool is_selected;
    }

    public class SalePartsConfirm {
        public int max_rarity;
        public int sale_coin;
        public bool contain_kyoka_do_up_parts;
    }
}
