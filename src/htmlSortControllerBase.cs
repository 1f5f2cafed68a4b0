/*
 * Shares parsing and persistence of sort settings for car and parts lists driven by web-view
 * arguments. Arguments under the sort, order, maker_id, system and category keys become a
 * CarSortSet or PartsSortSet, with a supplied default as fallback for each field. Load methods
 * build a set from prefs; for cars they also use the maker and drive-system filters held on the
 * instance. Save methods write changed sort and order values into prefs and keep the car filters
 * in instance fields. GetSortedUserCars filters, then sorts, the player's cars.
 */
using System;
using System.Text;
using System.Collections.Generic;

public abstract class htmlSortControllerBase : htmlControllerBase
{

	#region --- Constants

	private const string ArgsKeySort = "sort";
	private const string ArgsKeyOrder = "order";
	private const string ArgsKeyMakerId = "maker_id";
	private const string ArgsKeyDriveSystem = "system";
	private const string ArgsKeyCategory = "category";
	#endregion

	#region --- Variables

	protected struct CarSortSet {
		public PlayerDataScript.GarageCarSort Sort;
		public PlayerDataScript.SortOrder Order;
		public ViewJson.CarFilter.FilterType Filter;
	}
	/// <summary>
	/// The maker and drive-system filters live on the controller instance, not in prefs. They start
	/// as all makers and all drive systems, and the reset methods restore them.
	/// </summary>
	protected int[] selectMakerId = ViewJson.CarFilter.makeAllMaker();
	
	protected int[] selectDriveSystem = ViewJson.CarFilter.makeAllDriveSystem();

	protected struct PartsSortSet {
		public PlayerDataScript.PartsSort Sort;
		public PlayerDataScript.SortOrder Order;
		public PlayerDataScript.PartsPowerUpCategory Category;
	}

	#endregion

	#region --- Cars

	/// <summary>
	/// True when args holds sort, order or maker_id. Null args give false.
	/// </summary>
	protected bool ContainsCarSortArguments(IDictionary<string, object> args) {
		return args == null ? false :
			args.ContainsKey(ArgsKeySort) ||
				args.ContainsKey(ArgsKeyOrder) || args.ContainsKey(ArgsKeyMakerId);
	}
	/// <summary>
	/// Null args return defaultSort unchanged. Otherwise each field is read from its key, with the
	/// matching default field as fallback, and a new filter is built from both arrays.
	/// </summary>
	protected CarSortSet ParseCarSortArguments(IDictionary<string, object> args, CarSortSet defaultSort) {
		if(args != null) {
			
			CarSortSet set = new CarSortSet();
			
			TryParseEnum<PlayerDataScript.GarageCarSort>(args, ArgsKeySort, defaultSort.Sort, out set.Sort);
			TryParseEnum<PlayerDataScript.SortOrder>(args, ArgsKeyOrder, defaultSort.Order, out set.Order);
			int[] tmpMaker;
			TryParseIntArray(args, ArgsKeyMakerId, defaultSort.Filter.MakerId, out tmpMaker);
			int[] tempDriveSystem;
			TryParseIntArray(args, ArgsKeyDriveSystem, defaultSort.Filter.DriveSystem, out tempDriveSystem);
			set.Filter = new ViewJson.CarFilter.FilterType(tmpMaker ,tempDriveSystem);
			return set;
		}
	
		return defaultSort;
	}
	/// <summary>
	/// Sort and order come from prefs, but the filter comes from the instance fields last set by
	/// processSaveCarSort or a reset.
	/// </summary>
	protected void processLoadCarSort(out CarSortSet sort, OutGamePlayerPrefs.SortClass<PlayerDataScript.GarageCarSort> prefs) {
		sort.Sort = prefs.Sort;
		sort.Order = prefs.Order;
		sort.Filter = new ViewJson.CarFilter.FilterType(selectMakerId,selectDriveSystem);
	}
	protected void processSaveCarSort(CarSortSet sort, ref OutGamePlayerPrefs.SortClass<PlayerDataScript.GarageCarSort> prefs) {
		
		if(sort.Sort != prefs.Sort) {
			prefs.Sort = sort.Sort;
		}
		if(sort.Order != prefs.Order) {
			prefs.Order = sort.Order;
		}
		// The filter arrays are kept on the instance, so the next processLoadCarSort picks them
		// up.
		this.selectMakerId = sort.Filter.MakerId;
		this.selectDriveSystem = sort.Filter.DriveSystem;	
	}
	protected void resetMakerId() {
		selectMakerId = ViewJson.CarFilter.makeAllMaker();
	}

	protected void resetDriveSystem() {
		selectDriveSystem = ViewJson.CarFilter.makeAllDriveSystem();
	}

	/// <summary>
	/// Puts the favorite flag and the current car's have_id into the filter, filters the owned
	/// cars, then sorts them relative to the current car. The filter arrays are echoed back in the
	/// result.
	/// </summary>
	protected ViewJson.Schema.PlayerCars GetSortedUserCars(PlayerDataScript playerData, CarSortSet sort, bool favoriteFilter = false) {
		sort.Filter.favorite = favoriteFilter;
		sort.Filter.myCarId = playerData.myCar.possession.have_id;

		var hesCar = playerData.GetHaveCarArray();
		hesCar = ViewJson.CarFilter.GetCarFilter(hesCar, sort.Filter);
		var returnValue = ViewJson.Converter.SortUserCar(hesCar, playerData.myCarHaveId, sort.Sort, sort.Order);
		returnValue.maker_id = sort.Filter.MakerId;
		returnValue.system = sort.Filter.DriveSystem;
		return returnValue;
	}

	#endregion


	#region --- Parts

	/// <summary>
	/// True when args holds sort, order or category. Null args give false.
	/// </summary>
	protected bool ContainsPartsSortArguments(IDictionary<string, object> args) {
		return args == null ? false :
			args.ContainsKey(ArgsKeySort) ||
				args.ContainsKey(ArgsKeyOrder) || args.ContainsKey(ArgsKeyCategory);
	}
	/// <summary>
	/// Same fallback rule as the car version. Null args return the defaults, and each key falls
	/// back to its default field.
	/// </summary>
	protected PartsSortSet ParsePartsSortArguments(IDictionary<string, object> args, PartsSortSet defaultSort) {
		if(args != null) {
			PartsSortSet set = new PartsSortSet();

			TryParseEnum<PlayerDataScript.PartsSort>(args, ArgsKeySort, defaultSort.Sort, out set.Sort);
			TryParseEnum<PlayerDataScript.SortOrder>(args, ArgsKeyOrder, defaultSort.Order, out set.Order);
			TryParseEnum<PlayerDataScript.PartsPowerUpCategory>(args, ArgsKeyCategory, defaultSort.Category, out set.Category);

			return set;
		}
		return defaultSort;
	}
	protected void processLoadPartsSort(out PartsSortSet sort, OutGamePlayerPrefs.PartsSortClass prefs) {
		sort.Sort = prefs.Sort;
		sort.Order = prefs.Order;
		sort.Category = prefs.Category;

	}
	/// <summary>
	/// Only fields that differ are written, so prefs that already match are left untouched.
	/// </summary>
	protected void processSavePartsSort(PartsSortSet sort, ref OutGamePlayerPrefs.PartsSortClass prefs) {

		if(sort.Sort != prefs.Sort) {
			prefs.Sort = sort.Sort;
		}
		if(sort.Order != prefs.Order) {
			prefs.Order = sort.Order;
		}
		if(sort.Category != prefs.Category) {
			prefs.Category = sort.Category;
		}
	}

	#endregion

	#region --- Json

	/// <summary>
	/// For have_id 12 the result is {"have_id":12,"favorite_flag":X}, where X is
	/// favorite.ToJsonString().
	/// </summary>
	protected static string makeSetFavoriteResponseJson(int have_id, bool favorite) {
		var sb = new StringBuilder(256);
		
		sb.Append("{");
		sb.Append("\"have_id\":").Append(have_id);
		sb.Append(",");
		sb.Append("\"favorite_flag\":").Append(favorite.ToJsonString());
		sb.Append("}");
		
		return sb.ToString();
	}

	/// <summary>
	/// Writes enum names as quoted strings. An order of SortOrder.Descending, for example, gives
	/// "order":"Descending".
	/// </summary>
	protected static string makeLoadSortResponseJaon<Type>(OutGamePlayerPrefs.SortClass<Type> prefs)
		where Type : struct
	{
		Type sort = prefs.Sort;
		PlayerDataScript.SortOrder order = prefs.Order;
		
		StringBuilder sb = new StringBuilder(128);
		
		sb.Append("{");
		sb.Append("\"sort\":\"").Append(sort.ToString()).Append("\"");
		sb.Append(",");
		sb.Append("\"order\":\"").Append(order.ToString()).Append("\"");
		sb.Append("}");
		
		return sb.ToString();
	}

	/// <summary>
	/// A field in prefs changes only when its key parses, because TryParseEnum's return value
	/// guards each assignment. The fallback values passed in are never stored.
	/// </summary>
	protected void ParseSaveSortArgument<Type>(IDictionary<string, object> args, ref OutGamePlayerPrefs.SortClass<Type> prefs)
		where Type : struct
	{
		if(args != null) {
			Type sort;
			if(TryParseEnum<Type>(args, ArgsKeySort, default(Type), out sort)) {
				prefs.Sort = sort;
			}
			PlayerDataScript.SortOrder order;
			if(TryParseEnum<PlayerDataScript.SortOrder>(args, ArgsKeyOrder, PlayerDataScript.SortOrder.Descending, out order)) {
				prefs.Order = order;
			}
		}
	}
	
	#endregion
}
