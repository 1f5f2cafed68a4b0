/*
 * Keeps a local copy of the cars in the car box, keyed by possession have_id, with the held and
 * limit counts for garage and box, and turns either the box or the player's garage into a
 * filtered, sorted view model. The constructor fills the dictionary and counts from a box-cars
 * response. SwapCars then applies a swap response by moving cars between this dictionary and the
 * player data's garage and adjusting the counts. ToGarageCars and ToCarBoxCars both go through
 * ToCars, which runs CarFilter.GetCarFilter, then SortCars, then copies fields into CarBoxCars
 * entries.
 */
using System.Collections.Generic;
using ViewJson.Schema;
using Car = JalvoDex.JsonSchema.Response.Car;
using JalvoDex.Protocol;

namespace ViewJson {
	public class CarBox {
		
		/// <summary>
		/// Keyed by possession.have_id; Dictionary.Add throws if one response carries the same
		/// have_id twice.
		/// </summary>
		private Dictionary< int, Car > carBoxDic = new Dictionary<int, Car> ();
		
		private int haveCarsNum;
		private int haveCarsLimit;
		private int carBoxCarsNum;
		private int carBoxCarsLimit;
		
		public CarBox (UserCarsGetCarBoxCars.Response res)
		{
			// With no raw payload the dictionary stays empty and all four counts stay zero.
			if (res.raw == null) {
				return;
			}
			
			this.haveCarsNum = res.raw.have_cars_num;
			this.haveCarsLimit = res.raw.have_cars_limit;
			this.carBoxCarsNum = res.raw.car_box_cars_num;
			this.carBoxCarsLimit = res.raw.car_box_cars_limit;
			
			carBoxDic.Clear();
			foreach(Car car in res.raw.car_box_cars ) {
				carBoxDic.Add( car.possession.have_id , car);
			}
		}
		
		public void SwapCars (UserCarsSwapCars.Response response)
		{
			int[] garageCarIds = response.garageCarIds;
			int[] carBoxCarIds = response.carBoxCarIds;
			
			PlayerDataScript data = BNGRacing.instance.playerData;
			
			// ガレージに車を加える：カーボックス→ガレージの反映
			foreach( int haveId in carBoxCarIds ) {
				// The Car object handed to the garage is read from carBoxDic, so this loop must
				// run before the removal loop below; ids not in the box are skipped.
				if( carBoxDic.ContainsKey(haveId)) {
					data.AddUpdateHaveCar( carBoxDic[haveId] );
				}
			}
			// Cars the response reports as newly placed in the box are added; a have_id already
			// present makes Add throw.
			if( response.raw.car_box_cars != null) {
				foreach( Car car in response.raw.car_box_cars ) {
					carBoxDic.Add( car.possession.have_id , car);
				}
			}
			
			// ガレージへ移動した分をカーボックスから消す
			foreach( int haveId in carBoxCarIds ) {
				if( carBoxDic.ContainsKey(haveId)) {
					carBoxDic.Remove(haveId);
				}
			}
			// カーボックスへ移動した分をガレージから消す
			foreach( int haveId in garageCarIds ) {
				data.RemoveHaveCar( haveId );
			}
			
			// have limitは交換しても変わらない
			haveCarsNum = haveCarsNum - garageCarIds.Length + carBoxCarIds.Length;
			carBoxCarsNum = carBoxCarsNum + garageCarIds.Length - carBoxCarIds.Length;
		}
		
		public CarParameter GetCarBoxCarParameter( int haveId )
		{
			if( carBoxDic.ContainsKey(haveId) ) {
				// Ids not held in the box give null rather than throwing.
				return JalvoDex.Converter.CarJsonSchemaToCarParameter( carBoxDic[haveId] , false );
			}
			return null;
		}
		
		public CarBoxCars ToGarageCars( PlayerDataScript.GarageCarSort sort , PlayerDataScript.SortOrder sortOrder , CarFilter.FilterType filter )
		{
			// The garage side is read live from player data on each call, while the box side uses
			// this object's own dictionary.
			return ToCars( garageCarDic , sort , sortOrder , filter );
		}
		
		public CarBoxCars ToCarBoxCars( PlayerDataScript.GarageCarSort sort , PlayerDataScript.SortOrder sortOrder , CarFilter.FilterType filter )
		{
			return ToCars( carBoxDic , sort , sortOrder , filter );
		}
		
		public CarBoxSwap ToCarBoxSwap ()
		{
			return new CarBoxSwap(){
				have_cars_num	= this.haveCarsNum,
				have_cars_limit	= this.haveCarsLimit,
				car_box_cars_num	= this.carBoxCarsNum,
				car_box_cars_limit	= this.carBoxCarsLimit,
			};
		}

		private CarBoxCars ToCars( Dictionary<int,Car> carDic , PlayerDataScript.GarageCarSort sort , PlayerDataScript.SortOrder sortOrder , CarFilter.FilterType filter )
		{
			PlayerDataScript data = BNGRacing.instance.playerData;
			
			CarBoxCars result = new CarBoxCars();
			result.sort				= sort.ToString();
			result.sort_order		= sortOrder.ToString();
			result.maker_id			= filter.MakerId;
			
			// Values are copied into a fresh array so filtering and sorting never change the
			// dictionary.
			Car[] cars = new Car[ carDic.Values.Count ];
			carDic.Values.CopyTo( cars , 0 );
			
			cars = CarFilter.GetCarFilter( cars , filter ); //フィルタリング
			SortCars( ref cars , sort , sortOrder );
			
			result.cars = new CarBoxCars.Car[ cars.Length ];
			
			for(int index = 0; index < cars.Length; index++) {
				result.cars[index] = new CarBoxCars.Car();
				
				CarBoxCars.Car car_view = result.cars[index];
				JalvoDex.JsonSchema.Response.Car car_res = cars[index];
				
				// A null entry keeps its default-constructed view object, so the result length
				// always matches the filtered array.
				if(car_res == null){
					continue;
				}
				
				if(car_res.possession != null) {
					// Marks the entry whose have_id equals the player's current car.
					car_view.mycar			= (car_res.possession.have_id == data.myCarHaveId) ? true : false;
					car_view.have_id		= car_res.possession.have_id;
					car_view.aichaku		= car_res.possession.aichaku_level;
					car_view.aichaku_xp		= car_res.possession.aichaku_xp;
					car_view.aichaku_next_xp= car_res.possession.aichaku_next_xp;
					car_view.favorite_flag	= car_res.possession.favorite_flag;
				}
				
				if(car_res.common != null) {
					car_view.name_id		= car_res.common.name_id;
					car_view.maker_id		= car_res.common.maker_id;
					car_view.maker_name_id	= car_res.common.maker_name_id;
					car_view.icon_path		= car_res.common.icon_path;
					car_view.rarity			= car_res.common.rarity;
					car_view.rp				= car_res.common.rp;
					car_view.system			= car_res.common.system;
					car_view.power			= car_res.common.power;
					car_view.dash			= car_res.common.dash;
					car_view.handling		= car_res.common.handling;
					car_view.nitro_level	= car_res.common.nitro_level;
					car_view.fuel_cost		= car_res.common.fuel_cost;
					car_view.grade_up_car_id= car_res.common.grade_up_car_id;
				}
				
				// total_slot_size is the sum of every slot's size and used_slot_size adds only
				// slots with a fitted part, e.g. slots of size 2 and 3 with a size-2 part in the
				// first add 5 and 2.
				if(car_res.parts_slot != null){
					car_view.total_slot_size = 0;
					foreach(var slot in car_res.parts_slot){
						car_view.total_slot_size += slot.size;
						
						if(slot.parts != null){
							car_view.used_slot_size += slot.parts.size;
						}
					}
				}
			}
			
			return result;
		}
		
		protected void SortCars(ref Car[] cars, PlayerDataScript.GarageCarSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			if( cars != null ){
				CarSortComparer comp = new CarSortComparer( sort , sortOrder );
				
				// Array.Sort is not stable, so cars the comparer ranks equal may come out in any
				// order.
				System.Array.Sort( cars, (x, y) => comp.Compare(x, y) );
			}
		}

		private Dictionary<int,Car> garageCarDic {
			get{
				return BNGRacing.instance.playerData.GetHaveCarDictionary();
			}
		}
	
	}

	public class CarFilter {
		/// <summary>
		/// A one-element id list holding this value or less means no filtering on that field.
		/// </summary>
		private const int AllMakerId = 0;
		private const int AllDriveSystem = 0;
	
		public struct FilterType {
			private int[] _makerId;
			private int[] _driveSystem;
			
			public bool favorite;
			public int myCarId;
			
			/// <summary>
			/// Favorite filtering starts off; it only applies when the caller sets favorite to
			/// true.
			/// </summary>
			public FilterType(int[] MakerId, int[] DriveSystem ) {
				_makerId = MakerId;
				_driveSystem = DriveSystem;
				favorite = false;
				myCarId = -1;
			}
			
			/// <summary>
			/// A null list is replaced by a fresh one-element list of 0, so a default FilterType
			/// applies no maker filter.
			/// </summary>
			public int[] MakerId { get { return _makerId ?? makeAllMaker(); } }
			public bool isAllMaker() { return isAll( this.MakerId, AllMakerId ); }
			
			public int[] DriveSystem { get { return _driveSystem ?? makeAllDriveSystem(); } }
			public bool isAllDriveSystem() { return isAll( this.DriveSystem, AllDriveSystem ); }
		}
		
		public CarFilter () {
			
		}
		
		public static int[] makeAllMaker() { return makeAll(AllMakerId); }
		public static int[] makeAllDriveSystem() { return makeAll(AllDriveSystem); }

		/// <summary>
		/// Each filter runs on the output of the one before, so a car must pass every active filter
		/// to remain.
		/// </summary>
		public static Car[] GetCarFilter( Car[] cars , FilterType filter )
		{
			if( filter.favorite ) {
				cars = FilterUserFavorite( cars , filter.myCarId ); //お気に入り(マイカー)フィルター
			}
			if( ! filter.isAllMaker() ) {
				cars = FilterMakerId( cars , filter.MakerId ); //メーカーIDフィルター
			}
			
			if( ! filter.isAllDriveSystem() ) {
				cars = FilterDriveSystem( cars , filter.DriveSystem ); //駆動方式フィルター
			}
			
			return cars;
		}
		
		/// <summary>
		/// {0} or {-3} count as all; {0,5} does not, so that list is filtered by maker ids 0 and 5.
		/// </summary>
		private static bool isAll( int[] array, int all_id ) { return array != null && array.Length == 1 && array[0] <= all_id; }
		private static int[] makeAll(int all_id) { return new int[]{ all_id }; }

		private static Car[] FilterUserFavorite( Car[] cars , int myCarId )
		{
			List<Car> filtered = new List<Car>();
			foreach( Car car in cars) {
				// Keeps favourites plus the current car even if it is not a favourite; each car
				// needs a non-null possession here.
				if( car.possession.favorite_flag || car.possession.have_id == myCarId) {
					filtered.Add( car );
				}
			}
			return filtered.ToArray();
		}
		
		private static Car[] FilterMakerId( Car[] cars , int[] MakerId )
		{
			List<Car> filtered = new List<Car>();
			foreach( Car car in cars ) {
				// A car is added once per matching entry, so an id repeated in the list repeats
				// the car in the output.
				foreach( int makerId in MakerId) {
					if(car.common.maker_id == makerId){
						filtered.Add( car );
					}
				}
			}
			return filtered.ToArray();
		}
		
		private static Car[] FilterDriveSystem( Car[] cars , int[] DriveSystem )
		{
			List<Car> filtered = new List<Car>();
			foreach( Car car in cars) {
				foreach( int driveSystem in DriveSystem) {
					// Matches against the car's common.system value; each car needs a non-null
					// common here.
					if( car.common.system == driveSystem){
						filtered.Add( car );
					}
				}
			}
			return filtered.ToArray();
		}
		
	}
}
