/*
 * Builds the view data for the parts power-up screen from a server list of owned parts. It tracks
 * which part is chosen as the base and which as materials, and turns that state into schema
 * objects for the top, base-select and material-select views. Both constructors copy the coin and
 * cost values and wrap each raw part in a Parts holder. They then restore a base part id saved in
 * player preferences, dropping the saved id once that part is at its max level. The selection
 * flags live on the Parts holders, and selectedBaseParts, selectedMatertialParts and useCoin
 * recompute from them on every read, so each view reflects the latest SetBaseParts and
 * SetMaterialParts calls. Listings are filtered with GetPartsArray and ordered with
 * PartsSortComparer.
 */
using UnityEngine;
using JalvoDex.Schema;
using System;
using System.Collections.Generic;
using ViewJson.Schema;

namespace ViewJson
{
	public class PartsPowerUp
	{
		/// <summary>
		/// Player preferences key under which the have_id of the chosen base part is kept, so the
		/// choice is restored the next time the screen data is built; a read of 0 means nothing is
		/// saved.
		/// </summary>
		private const string BASE_HAVE_ID_PREF_KEY = "UGFydHNQb3dlclVwQmFzZQ==";

		/// <summary>
		/// Holds one raw part plus this screen's selection flags; SetBaseParts clears the material
		/// flag of the part it picks, and SetMaterialParts will not mark the base part as material.
		/// </summary>
		protected class Parts {
			public JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts raw;
			public bool isBaseSelected;
			public bool isMaterialSelected;
		}

		/// <summary>
		/// coin is the player's balance shown on the top view; patrsCost is the per-level
		/// multiplier used by useCoin.
		/// </summary>
		protected int coin;
		protected int patrsCost;
		/// <summary>
		/// Starts as an empty array so that every loop and selection getter still works when a
		/// constructor returns early.
		/// </summary>
		protected ViewJson.PartsPowerUp.Parts[] partsArray = new ViewJson.PartsPowerUp.Parts[0];

		public PartsPowerUp(JalvoDex.Protocol.UserPartsGetAllParts.Response res) {
			// With no raw data nothing is set; with no parts list only the campaign is kept, coin
			// stays 0 and partsArray stays empty.
			if(res.raw == null) { return; }
			if(res.raw.parts == null) {
				SetPowerUpCampaign(res.raw.parts_power_up_campaign);
				return;
			}
			coin = res.raw.coin;
			patrsCost = res.raw.parts_cost;

			int haveId = GARRIREXRacing.service.playerPrefs.GetInt(BASE_HAVE_ID_PREF_KEY, 0);
			ViewJson.PartsPowerUp.Parts defBase = null;
			// パーツリストを作成
			partsArray = new ViewJson.PartsPowerUp.Parts[res.raw.parts.Length];
			for(int i = 0; i < partsArray.Length; i++) {
				partsArray[i] = new ViewJson.PartsPowerUp.Parts();
				partsArray[i].raw = res.raw.parts[i];
				// haveId 0 means nothing saved, so it never matches; if several parts match, the
				// last one wins.
				if(haveId != 0 && partsArray[i].raw != null && partsArray[i].raw.possession != null && partsArray[i].raw.possession.have_id == haveId) {
					defBase = partsArray[i];
				}
			}
			// A saved part already at its level cap is no longer a valid base, so its key is
			// removed; otherwise SetBaseParts marks it selected and writes the same id back.
			if (defBase != null) {
				// 設定済みのパーツが存在する
				if (defBase.raw.max_level <= defBase.raw.possession.level) {
					// 設定済みパーツがLVの上限の場合、その設定解除
					GARRIREXRacing.service.playerPrefs.DeleteKey (BASE_HAVE_ID_PREF_KEY);
				} else {
					// 再度ベースパーツにセットする事でベースパーツ単体選択状態でダイアログ起動
					SetBaseParts (haveId);
				}
			}
			
			SetPowerUpCampaign(res.raw.parts_power_up_campaign);
		}

		/// <summary>
		/// Same steps as the other constructor, applied to the response after a power-up; its
		/// levels are post-upgrade, so a base that just reached max level is dropped here.
		/// </summary>
		public PartsPowerUp(JalvoDex.Protocol.UserPartsPowerUp.Response res) {
			if(res.raw == null) { return; }
			if(res.raw.parts == null) {
				SetPowerUpCampaign(res.raw.parts_power_up_campaign);
				return;
			}
			coin = res.raw.coin;
			patrsCost = res.raw.parts_cost;

			int haveId = GARRIREXRacing.service.playerPrefs.GetInt(BASE_HAVE_ID_PREF_KEY, 0);
			ViewJson.PartsPowerUp.Parts defBase = null;
			// パーツリストを作成
			partsArray = new ViewJson.PartsPowerUp.Parts[res.raw.parts.Length];
			for(int i = 0; i < partsArray.Length; i++) {
				partsArray[i] = new ViewJson.PartsPowerUp.Parts();
				partsArray[i].raw = res.raw.parts[i];
				if(haveId != 0 && partsArray[i].raw != null && partsArray[i].raw.possession != null && partsArray[i].raw.possession.have_id == haveId) {
					defBase = partsArray[i];
				}
			}
			if (defBase != null) {
				// 設定済みのパーツが存在する
				if (defBase.raw.max_level <= defBase.raw.possession.level) {
					// 設定済みパーツがLVの上限の場合、その設定解除
					GARRIREXRacing.service.playerPrefs.DeleteKey (BASE_HAVE_ID_PREF_KEY);
				} else {
					// 再度ベースパーツにセットする事でベースパーツ単体選択状態でダイアログ起動
					SetBaseParts (haveId);
				}
			}
			
			SetPowerUpCampaign(res.raw.parts_power_up_campaign);
		}

		/// <summary>
		/// Clears the base flag on every part, then sets it on the part with this have_id, unmarks
		/// that part as material and saves the id. If no part matches, the previous base is
		/// selected again, or the saved key is deleted when there was none. Example: part 7 is
		/// base, SetBaseParts(99) with no part 99 leaves part 7 as base.
		/// </summary>
		public void SetBaseParts (int haveId)
		{
			ViewJson.PartsPowerUp.Parts befSelectedBaseParts = null;
			ViewJson.PartsPowerUp.Parts use = null;
			foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
				if(parts.isBaseSelected) {
					befSelectedBaseParts = parts;
				}

				// Cleared before the match test so that only the matched part ends up flagged.
				parts.isBaseSelected = false;
				
				if(parts.raw==null) { continue; }
				if(parts.raw.possession==null) { continue; }
				if(parts.raw.possession.have_id==haveId) {
					parts.isBaseSelected = true;
					parts.isMaterialSelected = false;

					// パーツを永続的に保持
					GARRIREXRacing.service.playerPrefs.SetInt (BASE_HAVE_ID_PREF_KEY, haveId);
					use = parts;
				}
			}
			
			if(use == null) {
				if(befSelectedBaseParts != null) {
					befSelectedBaseParts.isBaseSelected = true;
				} else {
					// パーツの保持をなくす
					GARRIREXRacing.service.playerPrefs.DeleteKey (BASE_HAVE_ID_PREF_KEY);
				}
			}
		}

		/// <summary>
		/// Sets the material flag of the matching part to check, but forces false when that part is
		/// the base. The result echoes the possibly forced value, the new material count and the
		/// cost.
		/// </summary>
		public ViewJson.Schema.PartsPowerUpMaterialSelectChanged SetMaterialParts (int haveId, bool check)
		{
			foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
				if(parts.raw==null) { continue; }
				if(parts.raw.possession==null) { continue; }
				if(parts.raw.possession.have_id==haveId) {
					if(parts.isBaseSelected) {
						check = false;
					}
					parts.isMaterialSelected = check;
				}
			}
			
			// Built after the loop, so the count and cost already include this change.
			return new ViewJson.Schema.PartsPowerUpMaterialSelectChanged() {
				material_selected = check,
				material_selected_num = selectedMatertialParts.Length,
				use_coin = useCoin,
			};
		}

		public void ClearAllMaterialParts()
		{
			foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
				parts.isMaterialSelected = false;
			}
		}

		/// <summary>
		/// Casts the base part's raw type to the category enum; All when no base is selected or it
		/// has no raw data.
		/// </summary>
		public PlayerDataScript.PartsPowerUpCategory selectedBasePartsCategory {
			get {
				if (selectedBaseParts != null && selectedBaseParts.raw != null) {
					return (PlayerDataScript.PartsPowerUpCategory)selectedBaseParts.raw.type;
				}
				return PlayerDataScript.PartsPowerUpCategory.All;
			}
		}

		/// <summary>
		/// Returns 0 when there is no base or it lacks raw or possession data; useCoin treats 0 as
		/// no base.
		/// </summary>
		public int basePartsHaveId {
			get {
				if(selectedBaseParts != null) {
					if(selectedBaseParts.raw == null) { return 0; }
					if(selectedBaseParts.raw.possession == null) { return 0; }
					return selectedBaseParts.raw.possession.have_id;
				}
				return 0;
			}
		}

		/// <summary>
		/// One entry per selected material in partsArray order; an entry with no raw or possession
		/// stays 0.
		/// </summary>
		public int[] materialPartsHaveIdArray {
			get {
				int[] ids = new int[selectedMatertialParts.Length];
				for(int i = 0; i < selectedMatertialParts.Length; i++) {
					if(selectedMatertialParts[i].raw == null) { continue; }
					if(selectedMatertialParts[i].raw.possession == null) { continue; }
					ids[i] = selectedMatertialParts[i].raw.possession.have_id;
				}

				return ids;
			}
		}

		/// <summary>
		/// Writes into the raw possession object itself, so later views and the Favorite sort see
		/// the new flag.
		/// </summary>
		public void SetFavoriteFlag(int haveId, bool flag) {
			foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
				if(parts.raw==null) { continue; }
				if(parts.raw.possession==null) { continue; }
				if(parts.raw.possession.have_id==haveId) {
					parts.raw.possession.favorite_flag = flag;
				}
			}
		}

		public int GetPartsNumFromCategory(PlayerDataScript.PartsPowerUpCategory category)
		{
			return GetPartsArray(category).Length;
		}

		/// <summary>
		/// Counts parts of the category plus material-kind parts of any type, following the
		/// GetPartsArray rules.
		/// </summary>
		public int GetMaterialPartsNumCategory(PlayerDataScript.PartsPowerUpCategory category)
		{
			return GetPartsArray(category, new int[]{(int)PartsConsts.Kind.Material}).Length;
		}

		/// <summary>
		/// Returns the first part with this have_id, or null.
		/// </summary>
		public JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts GetPartsRaw(int haveId)
		{
			foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
				if(parts.raw==null) { continue; }
				if(parts.raw.possession==null) { continue; }
				if(parts.raw.possession.have_id==haveId) {
					return parts.raw;
				}
			}
			return null;
		}

		/// <summary>
		/// Snapshot for the top view. base_parts is null with no base, and left with default fields
		/// when the base lacks raw or possession data.
		/// </summary>
		public ViewJson.Schema.PartsPowerUpTop GetTop ()
		{
			ViewJson.Schema.PartsPowerUpTop res = new ViewJson.Schema.PartsPowerUpTop();
			res.coin = coin;
			res.use_coin = useCoin;

			if(selectedBaseParts != null) {
				res.base_parts = new ViewJson.Schema.PartsPowerUpTop.BaseParts();
				if(selectedBaseParts.raw != null && selectedBaseParts.raw.possession != null) {
					res.base_parts.id = selectedBaseParts.raw.id;
					res.base_parts.type = selectedBaseParts.raw.type;
					res.base_parts.size = selectedBaseParts.raw.size;
					res.base_parts.max_level = selectedBaseParts.raw.max_level;
					res.base_parts.rarity = selectedBaseParts.raw.rarity;
					res.base_parts.name_id = selectedBaseParts.raw.name_id;
					res.base_parts.icon_path = selectedBaseParts.raw.icon_path;
					res.base_parts.power = selectedBaseParts.raw.power;
					res.base_parts.handling = selectedBaseParts.raw.handling;
					res.base_parts.dash = selectedBaseParts.raw.dash;
					res.base_parts.nitro_level = selectedBaseParts.raw.nitro_level;
					res.base_parts.fuel_cost = selectedBaseParts.raw.fuel_cost;
					res.base_parts.size_up_parts_id = selectedBaseParts.raw.size_up_parts_id;
					res.base_parts.kind = selectedBaseParts.raw.kind;
					res.base_parts.have_id = selectedBaseParts.raw.possession.have_id;
					res.base_parts.level = selectedBaseParts.raw.possession.level;
					res.base_parts.kyoka_do = selectedBaseParts.raw.possession.kyoka_do;
					res.base_parts.kyoka_do_next = selectedBaseParts.raw.possession.kyoka_do_next;
					res.base_parts.set_car_have_id = selectedBaseParts.raw.possession.set_car_have_id;
					res.base_parts.set_car_name_id = selectedBaseParts.raw.possession.set_car_name_id;
					res.base_parts.favorite_flag = selectedBaseParts.raw.possession.favorite_flag;
				}
			}
			
			res.material_parts = new ViewJson.Schema.PartsPowerUpTop.MaterialParts[selectedMatertialParts.Length];
			for(int i = 0; i < selectedMatertialParts.Length; i++) {
				res.material_parts[i] = new ViewJson.Schema.PartsPowerUpTop.MaterialParts();
				// A material without raw data still takes a slot, with default fields.
				if(selectedMatertialParts[i].raw == null) { continue; }
				res.material_parts[i].rarity = selectedMatertialParts[i].raw.rarity;
				res.material_parts[i].name_id = selectedMatertialParts[i].raw.name_id;
				res.material_parts[i].icon_path = selectedMatertialParts[i].raw.icon_path;
				res.material_parts[i].level = selectedMatertialParts[i].raw.possession.level;
				res.material_parts[i].kyoka_do = selectedMatertialParts[i].raw.possession.kyoka_do;
				res.material_parts[i].kind = selectedMatertialParts[i].raw.kind;
			}
			
			res.parts_power_up_campaign = partsPowerUpCampaign;
			
			return res;
		}

		/// <summary>
		/// Parts without raw or possession data are skipped, so the list can be shorter than the
		/// filtered array.
		/// </summary>
		public ViewJson.Schema.PartsPowerUpBaseSelect GetBaseSelect (PlayerDataScript.PartsPowerUpCategory category, PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			ViewJson.Schema.PartsPowerUpBaseSelect res = new ViewJson.Schema.PartsPowerUpBaseSelect();
			res.category = category;
			res.sort = sort;
			res.sort_order = sortOrder;
			
			// GetPartsArray returns a new array, so sorting it leaves partsArray in its original
			// order.
			ViewJson.PartsPowerUp.Parts[] selectPartsArray = GetPartsArray(category);
			SortParts(ref selectPartsArray, sort, sortOrder);
			
			List<ViewJson.Schema.PartsPowerUpBaseSelect.Parts> connectParts = new List<ViewJson.Schema.PartsPowerUpBaseSelect.Parts>();
			
			for(int i = 0; i < selectPartsArray.Length; i++) {
				ViewJson.PartsPowerUp.Parts parts = selectPartsArray[i];
				if(parts.raw == null) { continue; }
				if(parts.raw.possession == null) { continue; }
				ViewJson.Schema.PartsPowerUpBaseSelect.Parts connectRaw = new ViewJson.Schema.PartsPowerUpBaseSelect.Parts();
				connectRaw.id = parts.raw.id;
				connectRaw.type = parts.raw.type;
				connectRaw.size = parts.raw.size;
				connectRaw.max_level = parts.raw.max_level;
				connectRaw.rarity = parts.raw.rarity;
				connectRaw.name_id = parts.raw.name_id;
				connectRaw.icon_path = parts.raw.icon_path;
				connectRaw.power = parts.raw.power;
				connectRaw.handling = parts.raw.handling;
				connectRaw.dash = parts.raw.dash;
				connectRaw.nitro_level = parts.raw.nitro_level;
				connectRaw.fuel_cost = parts.raw.fuel_cost;
				connectRaw.size_up_parts_id = parts.raw.size_up_parts_id;
				connectRaw.base_selected = parts.isBaseSelected;
				connectRaw.material_selected = parts.isMaterialSelected;
				connectRaw.kind = parts.raw.kind;
				connectRaw.have_id = parts.raw.possession.have_id;
				connectRaw.level = parts.raw.possession.level;
				connectRaw.kyoka_do = parts.raw.possession.kyoka_do;
				connectRaw.kyoka_do_next = parts.raw.possession.kyoka_do_next;
				connectRaw.set_car_have_id = parts.raw.possession.set_car_have_id;
				connectRaw.set_car_name_id = parts.raw.possession.set_car_name_id;
				connectRaw.favorite_flag = parts.raw.possession.favorite_flag;
				connectParts.Add(connectRaw);
			}
			
			res.parts = connectParts.ToArray();
			
			return res;
		}

		/// <summary>
		/// Adds the Material kind to the filter and gives every filtered part a slot, leaving
		/// defaults for those without raw or possession. material_selected_num counts all selected
		/// materials, not just the listed ones.
		/// </summary>
		public ViewJson.Schema.PartsPowerUpMaterialSelect   GetMaterialSelect   (PlayerDataScript.PartsPowerUpCategory category, PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			ViewJson.Schema.PartsPowerUpMaterialSelect res = new ViewJson.Schema.PartsPowerUpMaterialSelect();
			res.category = category;
			res.sort = sort;
			res.sort_order = sortOrder;
			res.material_selected_num = selectedMatertialParts.Length;
			
			ViewJson.PartsPowerUp.Parts[] selectPartsArray = GetPartsArray(category, new int[]{(int)PartsConsts.Kind.Material});
			SortParts(ref selectPartsArray, sort, sortOrder);
			
			res.parts = new ViewJson.Schema.PartsPowerUpMaterialSelect.Parts[selectPartsArray.Length];
			
			for(int i = 0; i < selectPartsArray.Length; i++) {
				res.parts[i] = new ViewJson.Schema.PartsPowerUpMaterialSelect.Parts();
				ViewJson.Schema.PartsPowerUpMaterialSelect.Parts connectRaw = res.parts[i];
				ViewJson.PartsPowerUp.Parts parts = selectPartsArray[i];
				if(parts.raw == null) { continue; }
				if(parts.raw.possession == null) { continue; }
				connectRaw.id = parts.raw.id;
				connectRaw.type = parts.raw.type;
				connectRaw.size = parts.raw.size;
				connectRaw.max_level = parts.raw.max_level;
				connectRaw.rarity = parts.raw.rarity;
				connectRaw.name_id = parts.raw.name_id;
				connectRaw.icon_path = parts.raw.icon_path;
				connectRaw.power = parts.raw.power;
				connectRaw.handling = parts.raw.handling;
				connectRaw.dash = parts.raw.dash;
				connectRaw.nitro_level = parts.raw.nitro_level;
				connectRaw.fuel_cost = parts.raw.fuel_cost;
				connectRaw.size_up_parts_id = parts.raw.size_up_parts_id;
				connectRaw.kind = parts.raw.kind;
				connectRaw.base_selected = parts.isBaseSelected;
				connectRaw.material_selected = parts.isMaterialSelected;
				connectRaw.have_id = parts.raw.possession.have_id;
				connectRaw.level = parts.raw.possession.level;
				connectRaw.kyoka_do = parts.raw.possession.kyoka_do;
				connectRaw.kyoka_do_next = parts.raw.possession.kyoka_do_next;
				connectRaw.set_car_have_id = parts.raw.possession.set_car_have_id;
				connectRaw.set_car_name_id = parts.raw.possession.set_car_name_id;
				connectRaw.favorite_flag = parts.raw.possession.favorite_flag;
			}
			
			return res;
		}

		public Dictionary<string, object> partsPowerUpCampaign { get; protected set; }

		/// <summary>
		/// With All every part is returned and kinds is unused. Otherwise a part with raw data is
		/// included when its type equals the category value or its kind is in kinds. Example:
		/// category value 3 with kinds {Material} gives all type-3 parts plus every material.
		/// </summary>
		protected ViewJson.PartsPowerUp.Parts[] GetPartsArray(PlayerDataScript.PartsPowerUpCategory category, int[] kinds = null)
		{
			List<ViewJson.PartsPowerUp.Parts> connectPartsArray = new List<ViewJson.PartsPowerUp.Parts>();
			
			if (partsArray != null) {
				if (category == PlayerDataScript.PartsPowerUpCategory.All) {
					connectPartsArray.AddRange (partsArray);
				} else {
					for (int i = 0; i < partsArray.Length; i++) {
						bool contain = false;
						if(partsArray[i].raw == null) { continue; }
						if ((int)category == partsArray[i].raw.type) {
							contain = true;
						}
						if(kinds != null && !contain) {
							for(int j = 0;j < kinds.Length; j++) {
								if(partsArray[i].raw.kind == kinds[j]) {
									contain = true;
								}
							}
						}
						if(contain) {
							connectPartsArray.Add (partsArray [i]);
						}
					}
				}
			}
			
			return connectPartsArray.ToArray ();
		}
		
		/// <summary>
		/// The ref parameter hides the field of the same name, so only the passed array is sorted
		/// in place; the comparer sees the raw objects.
		/// </summary>
		protected void SortParts(ref ViewJson.PartsPowerUp.Parts[] partsArray, PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			if(partsArray != null) {
				ViewJson.PartsSortComparer comp = new ViewJson.PartsSortComparer(sort, sortOrder);
				Array.Sort(partsArray, (x, y) => comp.Compare(x.raw, y.raw));
			}
		}
		
		/// <summary>
		/// First part flagged as base, or null; SetBaseParts keeps at most one flagged.
		/// </summary>
		protected ViewJson.PartsPowerUp.Parts selectedBaseParts {
			get {
				foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
					if(parts.isBaseSelected) {
						return parts;
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// Builds a new array on every read, in partsArray order.
		/// </summary>
		protected ViewJson.PartsPowerUp.Parts[] selectedMatertialParts {
			get {
				List<ViewJson.PartsPowerUp.Parts> matertialParts = new List<ViewJson.PartsPowerUp.Parts>();
				foreach (ViewJson.PartsPowerUp.Parts parts in partsArray) {
					if(parts.isMaterialSelected) {
						matertialParts.Add(parts);
					}
				}
				
				return matertialParts.ToArray();
			}
		}
		
		/// <summary>
		/// Cost is base level × patrsCost × material count. Example: level 4, cost 100, 3 materials
		/// gives 1200; it is 0 when basePartsHaveId is 0.
		/// </summary>
		protected int useCoin {
			get {
				if(basePartsHaveId == 0) { return 0; }
				return selectedBaseParts.raw.possession.level * patrsCost * selectedMatertialParts.Length;
			}
		}
		
		/// <summary>
		/// A null or empty dictionary is stored as null, so readers only need a null check.
		/// </summary>
		protected void SetPowerUpCampaign(Dictionary<string, object> response)
		{
			if (response != null && response.Count > 0) {
				partsPowerUpCampaign = response;
			} else {
				partsPowerUpCampaign = null;
			}
		}

		public void ClearPowerUpCampaign()
		{
			partsPowerUpCampaign = null;
		}

		/// <summary>
		/// Copies power_up_bonus from an earlier instance when both have campaign data and the
		/// earlier one holds the key; otherwise nothing changes.
		/// </summary>
		public void SetupPowerUpCampaignBonus (PartsPowerUp before)
		{
			if (partsPowerUpCampaign != null && before.partsPowerUpCampaign != null && before.partsPowerUpCampaign.ContainsKey ("power_up_bonus")) {
				partsPowerUpCampaign["power_up_bonus"] = before.partsPowerUpCampaign["power_up_bonus"];
			}
		}
	}
}
