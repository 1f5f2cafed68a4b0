/*
 * Orders raw parts for the listing screens by a chosen key and direction. Compare handles the
 * direction by swapping its arguments, then returns y-minus-x style differences, so Descending
 * puts larger values first. Each key has its own chain of tie-breakers, and any tie that remains
 * is broken by name_id. LessCorrectionValue supplies a single largest-stat score used by several
 * keys.
 */
using System;
using System.Collections.Generic;

namespace ViewJson
{
	public class PartsSortComparer : IComparer<JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts>
	{
		public PlayerDataScript.PartsSort sort;
		public PlayerDataScript.SortOrder sortOrder;

		public PartsSortComparer(PlayerDataScript.PartsSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			this.sort = sort;
			this.sortOrder = sortOrder;
		}
	
		public int Compare(JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts one, JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts two)
		{
			JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts x;
			JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts y;
			// Descending keeps the arguments and Ascending swaps them, so one formula serves both.
			// Example, Power: one.power 5 and two.power 3 give 3−5 = −2 (one first) when
			// descending, and 2 when ascending.
			switch (this.sortOrder) {
			case PlayerDataScript.SortOrder.Descending:
				x = one;
				y = two;
				break;
			case PlayerDataScript.SortOrder.Ascending:
				y = one;
				x = two;
				break;
			// Any other order leaves both null, so every pair compares equal.
			default:
				x = null;
				y = null;
				break;
			}
			if (x == null && y == null) {
				return 0;
			}
			// Null parts and parts without possession are ordered here, before any stat is read,
			// so the code below can use possession freely.
			if (x == null) {
				return -1;
			}
			if (x.possession == null) {
				return -1;
			}
			if (y == null) {
				return 1;
			}
			if (y.possession == null) {
				return 1;
			}
			int num = 0;
			switch (this.sort) {
			case PlayerDataScript.PartsSort.CorrectionValue:
				num = this.LessCorrectionValue(x, y);
				if (num == 0) {
					num = y.possession.level - x.possession.level;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.Power:
				num = y.power - x.power;
				if (num == 0) {
					num = y.possession.level - x.possession.level;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.Dash:
				num = y.dash - x.dash;
				if (num == 0) {
					num = y.possession.level - x.possession.level;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.Handling:
				num = y.handling - x.handling;
				if (num == 0) {
					num = y.possession.level - x.possession.level;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.Nitro:
				num = y.nitro_level - x.nitro_level;
				if (num == 0) {
					num = y.possession.level - x.possession.level;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.FuelCost:
				num = Math.Abs (y.fuel_cost) - Math.Abs (x.fuel_cost);
				if (num == 0) {
					num = y.possession.level - x.possession.level;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.Size:
				num = y.size - x.size;
				break;
			case PlayerDataScript.PartsSort.Level:
				num = y.possession.level - x.possession.level;
				if (num == 0) {
					num = y.id - x.id;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.SetCar:
				// With Descending, parts with a set_car_name_id come before parts without one;
				// otherwise the tie goes to the stat score and then id.
				if (x.possession.set_car_name_id == null && y.possession.set_car_name_id == null) {
					num = 0;
				} else if (x.possession.set_car_name_id != null && y.possession.set_car_name_id != null) {
					num = 0;
				} else if (x.possession.set_car_name_id == null) {
					num = 1;
				} else {
					num = -1;
				}
				if (num == 0) {
					num = this.LessCorrectionValue (x, y);
				}
				if (num == 0) {
					num = y.id - x.id;
				}
				break;
			case PlayerDataScript.PartsSort.GetDate:
				// Dates are parsed as UTC with invariant formatting; an unparsable or missing date
				// gives 0, leaving the order to id and rarity. With Descending the newer date
				// comes first.
				try {
					DateTime t = DateTime.Parse (x.possession.get_date, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.AssumeUniversal).ToUniversalTime ();
					DateTime t2 = DateTime.Parse (y.possession.get_date, System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.AssumeUniversal).ToUniversalTime ();
					num = DateTime.Compare (t2, t);
				} catch (Exception) {
					num = 0;
				}
				if (num == 0) {
					num = y.id - x.id;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			case PlayerDataScript.PartsSort.Rarity:
				num = y.rarity - x.rarity;
				if (num == 0) {
					num = y.id - x.id;
				}
				if (num == 0) {
					num = this.LessCorrectionValue (x, y);
				}
				break;
			case PlayerDataScript.PartsSort.Type:
				num = y.type - x.type;
				break;
			case PlayerDataScript.PartsSort.Favorite:
				num = y.possession.favorite_flag.CompareTo (x.possession.favorite_flag);
				if (num == 0) {
					num = this.LessCorrectionValue (x, y);
				}
				if (num == 0) {
					num = y.id - x.id;
				}
				break;
			case PlayerDataScript.PartsSort.Kind:
				num = y.kind - x.kind;
				if (num == 0) {
					num = this.LessCorrectionValue (x, y);
				}
				if (num == 0) {
					num = y.id - x.id;
				}
				break;
			case PlayerDataScript.PartsSort.PowerupKit:
				// With Descending, kind 1 comes before any other kind; two different kinds that
				// are both not 1 leave num at 0 and fall to rarity.
				if (x.kind == y.kind) {
					num = 0;
				} else if (x.kind == 1) {
					num = -1;
				} else if (y.kind == 1) {
					num = 11;
				}
				if (num == 0) {
					num = y.rarity - x.rarity;
				}
				break;
			}
			// Last tie-break, used only when both names are present.
			if (num == 0 && y.name_id != null && x.name_id != null) {
				num = y.name_id.CompareTo (x.name_id);
			}
			return num;
		}
	
		/// <summary>
		/// Score is the largest of power, dash, handling, nitro_level and |fuel_cost|, starting
		/// from 0. Max runs before Abs, so negative values of the first four never raise it.
		/// Example: power 4, dash −7, fuel_cost −6 gives 6. Returns y−x, so with Descending the
		/// higher score comes first.
		/// </summary>
		private int LessCorrectionValue(JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts x, JalvoDex.JsonSchema.Response.Car.PartsSlot.Parts y)
		{
			int xLargest = 0;
			int yLargest = 0;
			xLargest = Math.Abs (Math.Max (xLargest, x.power));
			xLargest = Math.Abs (Math.Max (xLargest, x.dash));
			xLargest = Math.Abs (Math.Max (xLargest, x.handling));
			xLargest = Math.Abs (Math.Max (xLargest, x.nitro_level));
			xLargest = Math.Abs (Math.Max (xLargest, Math.Abs (x.fuel_cost)));
			yLargest = Math.Abs (Math.Max (yLargest, y.power));
			yLargest = Math.Abs (Math.Max (yLargest, y.dash));
			yLargest = Math.Abs (Math.Max (yLargest, y.handling));
			yLargest = Math.Abs (Math.Max (yLargest, y.nitro_level));
			yLargest = Math.Abs (Math.Max (yLargest, Math.Abs (y.fuel_cost)));
			return yLargest - xLargest;
		}
	}
}
