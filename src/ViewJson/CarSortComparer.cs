/*
 * Orders server car records for the garage list. Compare takes the key chosen by sort, breaks ties
 * by RP, then rarity, then name ID. It gets ascending order by swapping its two arguments, not by
 * negating the result.
 */
using System;
using System.Collections.Generic;
using Car = JalvoDex.JsonSchema.Response.Car;

namespace ViewJson
{
	// PartsSortComparer の車版: Descending は大きい順、同値なら RP、レア度、名前の順
	public class CarSortComparer : IComparer<Car>
	{
		public PlayerDataScript.GarageCarSort sort;
		public PlayerDataScript.SortOrder sortOrder;

		public CarSortComparer(PlayerDataScript.GarageCarSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			this.sort = sort;
			this.sortOrder = sortOrder;
		}

		public int Compare(Car one, Car two)
		{
			// With Descending and the RP sort, a 500 car against a 300 car gives
			// 300.CompareTo(500) = -1, so the 500 car comes first. Ascending swaps the arguments,
			// which reverses every stage, tie-breakers included.
			Car x = (this.sortOrder == PlayerDataScript.SortOrder.Ascending) ? two : one;
			Car y = (this.sortOrder == PlayerDataScript.SortOrder.Ascending) ? one : two;
			bool noX = x == null || x.common == null || x.possession == null;
			bool noY = y == null || y.common == null || y.possession == null;
			if (noX || noY) {
				// When both records are incomplete the result is 0. Otherwise the incomplete one
				// sorts first in Descending and last in Ascending, because x is picked after the
				// swap.
				return (noX ? -1 : 0) + (noY ? 1 : 0);
			}
			int num = this.Key(y).CompareTo(this.Key(x));
			if (num == 0) {
				num = y.common.rp - x.common.rp;
			}
			if (num == 0) {
				num = y.common.rarity - x.common.rarity;
			}
			if (num == 0) {
				num = string.CompareOrdinal(y.common.name_id, x.common.name_id);
			}
			return num;
		}

		private long Key(Car car)
		{
			switch (this.sort) {
			case PlayerDataScript.GarageCarSort.Maker: return car.common.maker_sort_no;
			case PlayerDataScript.GarageCarSort.RacingPoint: return car.common.rp;
			case PlayerDataScript.GarageCarSort.Power: return car.common.power;
			case PlayerDataScript.GarageCarSort.StartDash: return car.common.dash;
			case PlayerDataScript.GarageCarSort.Handling: return car.common.handling;
			case PlayerDataScript.GarageCarSort.Nitro: return car.common.nitro_level;
			case PlayerDataScript.GarageCarSort.FuelCost: return Math.Abs(car.common.fuel_cost);
			// Each level counts 100000, so XP only breaks ties within a level: level 3 with 250 XP
			// gives 300250, above level 2 with 99999 XP (299999).
			case PlayerDataScript.GarageCarSort.AichakuLv: return car.possession.aichaku_level * 100000L + car.possession.aichaku_xp;
			case PlayerDataScript.GarageCarSort.Rarity: return car.common.rarity;
			case PlayerDataScript.GarageCarSort.Favorite: return car.possession.favorite_flag ? 1 : 0;
			case PlayerDataScript.GarageCarSort.GotDate:
				DateTime t;
				// Missing or unparsable dates get 0 and sort with the oldest; a time with no zone
				// is read as UTC.
				return DateTime.TryParse(car.possession.get_date, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.AssumeUniversal, out t) ? t.ToUniversalTime().Ticks : 0;
			case PlayerDataScript.GarageCarSort.SlotSize:
			case PlayerDataScript.GarageCarSort.PartsSize:
				long size = 0;
				if (car.parts_slot != null) {
					foreach (var slot in car.parts_slot) {
						// SlotSize: スロットの合計、PartsSize: 装着中パーツの合計
						size += (this.sort == PlayerDataScript.GarageCarSort.SlotSize) ? slot.size : (slot.parts != null ? slot.parts.size : 0);
					}
				}
				return size;
			}
			// A sort with no case here gives 0 for every car, so only the tie-breakers decide.
			return 0;
		}
	}
}
