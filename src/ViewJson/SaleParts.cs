/*
 * Applies the same selection logic to parts: wraps each part record from a parts sales response in
 * a holder with a selection flag, lets the view toggle selections, and builds the select and
 * confirm schemas. The flags in partsArray are the single source for the selected count and the
 * coin total, which are recomputed on every call. GetSelectSchema works on a category-filtered,
 * sorted copy of the list.
 */
using System;
using System.Collections.Generic;
using JalvoDex.JsonSchema.Response;

namespace ViewJson
{
	public class SaleParts
	{
		protected int coin;
		/// <summary>
		/// Starts empty, so the selection methods still work when the response has no raw or no
		/// parts list.
		/// </summary>
		protected Parts[] partsArray = new Parts[0];

		/// <summary>
		/// coin is taken only when the parts list exists; otherwise it stays 0.
		/// </summary>
		public SaleParts(JalvoDex.Protocol.SalesGetPartsInfo.Response res)
		{
			if( res.raw != null )
			{
				if( res.raw.parts != null )
				{
					coin = res.raw.coin;
					partsArray = new Parts[res.raw.parts.Length];
					for( int i = 0; i < partsArray.Length; ++i )
					{
						partsArray[i] = new Parts();
						partsArray[i].raw = res.raw.parts[i];
					}
				}
			}
		}

		public SaleParts(JalvoDex.Protocol.SalesSaleParts.Response res)
		{
			if( res.raw != null )
			{
				if( res.raw.parts != null )
				{
					coin = res.raw.coin;
					partsArray = new Parts[res.raw.parts.Length];
					for( int i = 0; i < partsArray.Length; ++i )
					{
						partsArray[i] = new Parts();
						partsArray[i].raw = res.raw.parts[i];
					}
				}
			}
		}


		/// <summary>
		/// Marks every part with the matching have_id and returns the new count and coin total,
		/// computed over all parts.
		/// </summary>
		public ViewJson.Schema.SalePartsSelectChanged Select(int haveId, bool check)
		{
			foreach( Parts parts in partsArray )
			{
				if(parts.raw == null) continue;
				if(parts.raw.possession == null) continue;
				if( parts.raw.possession.have_id == haveId )
				{
					parts.isSelected = check;
				}
			}

			ViewJson.Schema.SalePartsSelectChanged schema = new ViewJson.Schema.SalePartsSelectChanged();
			schema.is_selected = check;
			schema.selected_num = selectedParts.Length;
			schema.sale_coin = salesCoin;
			return schema;
		}
		public void ClearAllSelected()
		{
			foreach( Parts parts in partsArray )
			{
				parts.isSelected = false;
			}
		}

		/// <summary>
		/// Index-aligned with selectedParts; a selected entry without raw or possession leaves 0 in
		/// its slot.
		/// </summary>
		public int[] selectedPartsHaveIdArray
		{
			get
			{
				int[] result = new int[selectedParts.Length];
				for( int i = 0; i < selectedParts.Length; ++i )
				{
					if(selectedParts[i].raw == null) continue;
					if(selectedParts[i].raw.possession == null) continue;
					result[i] = selectedParts[i].raw.possession.have_id;
				}
				return result;
			}
		}



		/// <summary>
		/// Returns the first part record with that have_id, or null when none matches.
		/// </summary>
		public Car.PartsSlot.Parts GetPartsRaw( int haveId )
		{
			foreach( Parts parts in partsArray )
			{
				if(parts.raw == null) continue;
				if(parts.raw.possession == null) continue;
				if( parts.raw.possession.have_id == haveId )
				{
					return parts.raw;
				}
			}
			return null;
		}


		/// <summary>
		/// selected_num counts selections across all categories, not only the one being listed.
		/// </summary>
		public ViewJson.Schema.SalePartsSelect GetSelectSchema(PlayerDataScript.PartsPowerUpCategory category, PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			ViewJson.Schema.SalePartsSelect schema = new ViewJson.Schema.SalePartsSelect();
			schema.coin = coin;
			schema.category = category;
			schema.sort = sort;
			schema.sort_order = sortOrder;
			schema.selected_num = selectedParts.Length;
			
			Parts[] partsArray = GetPartsArray( category );

			SortParts (ref partsArray, sort, sortOrder);

			// 「愛車に装着している部品以外なし」の場合に非選択状態での販売ゲージ表示がレア1以上になるためフラグを立てる
			schema.no_sellable_item = true;

			schema.parts = new ViewJson.Schema.SalePartsSelect.Parts[partsArray.Length];
			for (int i = 0; i < partsArray.Length; ++i) 
			{
				schema.parts[i] = new ViewJson.Schema.SalePartsSelect.Parts();
				ViewJson.Schema.SalePartsSelect.Parts dst = schema.parts [i];
				Parts src = partsArray [i];
				
				// Parts without a record or possession keep a default entry and do not affect
				// no_sellable_item.
				if (src.raw == null)continue;
				if (src.raw.possession == null)continue;
				dst.id = src.raw.id;
				dst.type = src.raw.type;
				dst.size = src.raw.size;
				dst.max_level = src.raw.max_level;
				dst.rarity = src.raw.rarity;
				dst.name_id = src.raw.name_id;
				dst.icon_path = src.raw.icon_path;
				dst.power = src.raw.power;
				dst.handling = src.raw.handling;
				dst.dash = src.raw.dash;
				dst.nitro_level = src.raw.nitro_level;
				dst.fuel_cost = src.raw.fuel_cost;
				dst.size_up_parts_id = src.raw.size_up_parts_id;
				dst.is_selected = src.isSelected;
				dst.have_id = src.raw.possession.have_id;
				dst.level = src.raw.possession.level;
				dst.kyoka_do = src.raw.possession.kyoka_do;
				dst.kyoka_do_next = src.raw.possession.kyoka_do_next;
				dst.sale_price = src.raw.sale_price;
				dst.favorite_flag = src.raw.possession.favorite_flag;
				dst.kind = src.raw.kind;
				dst.set_car_have_id = src.raw.possession.set_car_have_id;
				dst.set_car_name_id = src.raw.possession.set_car_name_id;

				// 選択状態で販売ゲージ表示がレア1以上になるパーツがあるか
				if(dst.set_car_have_id == 0)
				{
					// Only parts in the chosen category count, so the flag stays true when every
					// listed part has a nonzero set_car_have_id.
					schema.no_sellable_item = false;
				}
			}
			return schema;
		}

		/// <summary>
		/// max_rarity is the highest selected rarity. contain_kyoka_do_up_parts turns true when any
		/// selected part has level above 1 or kyoka_do above 0. With no selection, sale_coin is
		/// never assigned.
		/// </summary>
		public ViewJson.Schema.SalePartsConfirm GetConfirmSchema()
		{
			ViewJson.Schema.SalePartsConfirm schema = new ViewJson.Schema.SalePartsConfirm();
			
			bool bKyokaDoUp = false;
			foreach( Parts parts in selectedParts )
			{
				schema.max_rarity = Math.Max( schema.max_rarity, parts.raw.rarity );
				schema.sale_coin = salesCoin;
				if(parts.raw != null && parts.raw.possession != null)
				{
					if(parts.raw.possession.level > 1 || parts.raw.possession.kyoka_do > 0)
					{
						bKyokaDoUp = true;
					}
				}
			}
			schema.contain_kyoka_do_up_parts = bKyokaDoUp;
			
			return schema;
		}

		/// <summary>
		/// A category value of 0 returns every part. Any other value keeps parts whose raw.type
		/// equals the category's integer value, skipping parts with no record.
		/// </summary>
		protected Parts[] GetPartsArray(PlayerDataScript.PartsPowerUpCategory category)
		{
			List<Parts> list = new List<Parts>();
			if (partsArray != null)
			{
				if( (int)category == 0 )
				{
					list.AddRange( partsArray );
				}
				else
				{
					for( int i = 0 ; i < partsArray.Length ; ++i )
					{
						if( partsArray[i].raw == null ) continue;
						if( (int)category == partsArray[i].raw.type )
						{
							list.Add( partsArray[i] );
						}
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Array.Sort is not stable, so parts that PartsSortComparer ties may come in any order.
		/// </summary>
		protected void SortParts(ref Parts[] partsArray, PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			if( partsArray != null )
			{
				var comp = new PartsSortComparer(sort,sortOrder);
				Array.Sort (partsArray, (x, y) => { return comp.Compare(x.raw, y.raw); });
			}
		}

		/// <summary>
		/// Builds a new array on each access, in partsArray order.
		/// </summary>
		protected Parts[] selectedParts
		{
			get
			{
				List<Parts> list = new List<Parts>();
				foreach( Parts parts in partsArray )
				{
					if(parts.isSelected)
					{
						list.Add( parts );
					}
				}
				return list.ToArray();
			}
		}
		/// <summary>
		/// Sum of sale_price over the selected parts.
		/// </summary>
		protected int salesCoin
		{
			get
			{
				int sum = 0;
				Parts[] list = selectedParts;
				foreach( Parts parts in list )
				{
					sum += parts.raw.sale_price;
				}
				return sum;
			}
		}

		/// <summary>
		/// Pairs a server part record with the local selection flag.
		/// </summary>
		protected class Parts
		{
			public Car.PartsSlot.Parts raw;
			public bool isSelected;
		}
	}
}
