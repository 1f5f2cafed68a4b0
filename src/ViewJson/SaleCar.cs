/*
 * Holds the car list from several sales and medal-exchange server responses, tracks which cars the
 * player has ticked for sale, and turns that state into view schemas. Most constructors wrap each
 * server car record in a nested Car holder with an isSelected flag. The two constructors that take
 * a previous SaleCar reuse its holders instead. Select and ClearAllSelected change those flags,
 * and the totals in each schema (selected count, coin and medal to gain) are recomputed from the
 * flags on each call. GetSelectSchema builds a filtered, sorted copy for display, while
 * GetConfirmSchema summarises the current selection.
 */
using System;
using System.Collections.Generic;
using JalvoDex.JsonSchema.Response;

namespace ViewJson
{
	public class SaleCar
	{
		/// <summary>
		/// Coin and medal balances; each constructor fills only the ones its response carries, and
		/// the rest stay 0.
		/// </summary>
		protected int coin;
		protected int medal;
		/// <summary>
		/// Master list of wrapped cars; selection state lives here and the selection totals are
		/// derived from it. It stays null when a constructor receives a response whose raw is null.
		/// </summary>
		protected Car[] carArray;

		public int haveCarsNum;
		public int haveCarsLimit;

		public int haveExchangeIitemNum;
		
		/// <summary>
		/// Copies both balances and wraps each car from the response; the new holders start
		/// unselected.
		/// </summary>
		public SaleCar(JalvoDex.Protocol.SalesGetCarInfo.Response res)
		{
			if( res.raw != null )
			{
				coin = res.raw.coin;
				medal = res.raw.medal;
				carArray = new Car[res.raw.cars.Length];
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i] = new Car();
					carArray[i].raw = res.raw.cars[i];
				}
			}
		}

		public SaleCar(JalvoDex.Protocol.SalesSaleCar.Response res)
		{
			if( res.raw != null )
			{
				coin = res.raw.coin;
				carArray = new Car[res.raw.cars.Length];
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i] = new Car();
					carArray[i].raw = res.raw.cars[i];
				}
			}
		}

		public SaleCar(JalvoDex.Protocol.SalesSaleMedalCars.Response res)
		{
			if( res.raw != null )
			{
				medal = res.raw.medal;
				carArray = new Car[res.raw.cars.Length];
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i] = new Car();
					carArray[i].raw = res.raw.cars[i];
				}
			}
		}
		/// <summary>
		/// Besides the medal balance, takes the owned-car count, its limit and the exchange item
		/// count, which GetSelectSchema passes through unchanged.
		/// </summary>
		public SaleCar(JalvoDex.Protocol.SalesGetBuyMedalCarInfo.Response res)
		{
			if( res.raw != null )
			{
				medal = res.raw.medal;
				haveCarsNum = res.raw.have_cars_num;
				haveCarsLimit = res.raw.have_cars_limit;
				haveExchangeIitemNum = res.raw.exchange_item_num;
				carArray = new Car[res.raw.cars.Length];
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i] = new Car();
					carArray[i].raw = res.raw.cars[i];
				}
			}
		}
		/// <summary>
		/// Keeps the earlier instance's holder array (the same array object, not a copy), so the
		/// car list stays as it was before buying and the earlier instance also sees the cleared
		/// flags. Only the balance and car counts come from the response.
		/// </summary>
		public SaleCar(JalvoDex.Protocol.SalesBuyMedalCars.Response res, SaleCar beforeSaleCar)
		{
			if( res.raw != null )
			{
				medal = res.raw.medal;
				haveCarsNum = res.raw.have_cars_num;
				haveCarsLimit = res.raw.have_cars_limit;
				carArray = beforeSaleCar.carArray;
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i].isSelected = false;
				}
			}
		}

		public SaleCar(JalvoDex.Protocol.LowCarExchangeInfo.Response res)
		{
			if( res.raw != null )
			{
				medal = res.raw.medal;
				haveExchangeIitemNum = res.raw.exchange_item_num;
				carArray = new Car[res.raw.cars.Length];
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i] = new Car();
					carArray[i].raw = res.raw.cars[i];
				}
			}
		}
		public SaleCar(JalvoDex.Protocol.LowCarExchangeCarLineup.Response res)
		{
			if( res.raw != null )
			{
				medal = res.raw.medal;
				haveExchangeIitemNum = res.raw.exchange_item_num;
				carArray = new Car[res.raw.cars.Length];
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i] = new Car();
					carArray[i].raw = res.raw.cars[i];
				}
			}
		}
		/// <summary>
		/// Reuses the previous holders in the same way as the medal-purchase constructor, and also
		/// takes the exchange item count.
		/// </summary>
		public SaleCar(JalvoDex.Protocol.LowCarExchangeExecute.Response res, SaleCar beforeSaleCar)
		{
			if( res.raw != null )
			{
				medal = res.raw.medal;
				haveCarsNum = res.raw.have_cars_num;
				haveCarsLimit = res.raw.have_cars_limit;
				haveExchangeIitemNum = res.raw.exchange_item_num;
				carArray = beforeSaleCar.carArray;
				for( int i = 0; i < carArray.Length; ++i )
				{
					carArray[i].isSelected = false;
				}
			}
		}

		/// <summary>
		/// Sets the flag on every car whose have_id matches; an unknown id changes nothing but
		/// still yields a schema. Totals cover the whole list, not a filtered view: with two
		/// selected cars priced 100 and 250, sale_coin is 350.
		/// </summary>
		public ViewJson.Schema.SaleCarSelectChanged Select(int haveId, bool check)
		{
			foreach( Car car in carArray )
			{
				if(car.raw == null) continue;
				if(car.raw.possession == null) continue;
				if( car.raw.possession.have_id == haveId )
				{
					car.isSelected = check;
				}
			}

			ViewJson.Schema.SaleCarSelectChanged schema = new ViewJson.Schema.SaleCarSelectChanged();
			schema.is_selected = check;
			schema.selected_num = selectedCars.Length;
			schema.sale_coin = salesCoin;
			schema.sale_medal = salesMedal;
			return schema;
		}
		public void ClearAllSelected()
		{
			foreach( Car car in carArray )
			{
				car.isSelected = false;
			}
		}

		/// <summary>
		/// The result is index-aligned with selectedCars; a selected car lacking raw or possession
		/// leaves a 0 in its slot.
		/// </summary>
		public int[] selectedCarHaveIdArray
		{
			get
			{
				int[] result = new int[selectedCars.Length];
				for( int i = 0; i < selectedCars.Length; ++i )
				{
					if(selectedCars[i].raw == null) continue;
					if(selectedCars[i].raw.possession == null) continue;
					result[i] = selectedCars[i].raw.possession.have_id;
				}
				return result;
			}
		}



		/// <summary>
		/// Returns the server record of the first car with that have_id, or null when none matches.
		/// </summary>
		public JalvoDex.JsonSchema.Response.Car GetPartsRaw( int haveId )
		{
			foreach( Car cars in carArray )
			{
				if(cars.raw == null) continue;
				if(cars.raw.possession == null) continue;
				if( cars.raw.possession.have_id == haveId )
				{
					return cars.raw;
				}
			}
			return null;
		}


		/// <summary>
		/// The header figures come from the full list, so selected_num can count cars the filter
		/// hides.
		/// </summary>
		public ViewJson.Schema.SaleCarSelect GetSelectSchema(PlayerDataScript playerData, PlayerDataScript.GarageCarSort sort, PlayerDataScript.SortOrder sortOrder, CarFilter.FilterType filter)
		{
			ViewJson.Schema.SaleCarSelect schema = new ViewJson.Schema.SaleCarSelect();
			schema.sort = sort;
			schema.sort_order = sortOrder;
			schema.maker_id = filter.MakerId;
			schema.coin = coin;
			schema.sale_coin = salesCoin;
			schema.medal = medal;
			schema.sale_medal = salesMedal;
			schema.have_cars_num = haveCarsNum;
			schema.have_cars_limit = haveCarsLimit;
			schema.selected_num = selectedCars.Length;
			schema.exchange_item_num = haveExchangeIitemNum;
			
			// CarFilter returns fresh holders, so the sort below never reorders the field array,
			// and flags set on these copies do not reach it.
			Car[] carArray = CarFilter( filter );
			
			SortCars (ref carArray, sort, sortOrder);
			
			schema.cars = new ViewJson.Schema.SaleCarSelect.Car[carArray.Length];
			for (int i = 0; i < carArray.Length; ++i) 
			{
				schema.cars[i] = new ViewJson.Schema.SaleCarSelect.Car();
				ViewJson.Schema.SaleCarSelect.Car dst = schema.cars [i];
				Car src = carArray [i];
				
				// An entry for a missing record stays in the array with default values.
				if (src.raw == null)
					continue;
				
				if (src.raw.possession != null) {
					// mycar is true only for the car whose have_id equals the player's current car
					// id.
					dst.mycar = (src.raw.possession.have_id == playerData.myCarHaveId) ? true : false;
					dst.have_id = src.raw.possession.have_id;
					dst.aichaku = src.raw.possession.aichaku_level;
					dst.aichaku_xp = src.raw.possession.aichaku_xp;
					dst.aichaku_next_xp = src.raw.possession.aichaku_next_xp;
					dst.favorite_flag = src.raw.possession.favorite_flag;
				}
				if (src.raw.common != null) {
					dst.id = src.raw.common.id;
					dst.maker_id = src.raw.common.maker_id;
					dst.name_id = src.raw.common.name_id;
					dst.maker_name_id = src.raw.common.maker_name_id;
					dst.icon_path = src.raw.common.icon_path;
					dst.rarity = src.raw.common.rarity;
					dst.rp = src.raw.common.rp;
					dst.system = src.raw.common.system;
					dst.sale_price = src.raw.common.sale_price;
					dst.sale_medal = src.raw.common.sale_medal;
					dst.buy_medal = src.raw.common.buy_medal;
					dst.grade_up_car_id = src.raw.common.grade_up_car_id;
				}
				if (src.raw.parts_slot != null) {
					// total_slot_size sums the size of each slot, and used_slot_size sums the
					// sizes of the fitted parts. For example, slots of 3 and 2 holding one size-2
					// part give 5 and 2.
					dst.total_slot_size = 0;
					foreach (JalvoDex.JsonSchema.Response.Car.PartsSlot parts in src.raw.parts_slot) {
						dst.total_slot_size += parts.size;
						if (parts.parts != null) {
							dst.used_slot_size += parts.parts.size;
						}
					}
				}
				dst.is_selected = src.isSelected;
			}
			
			// 「レアリティ１の愛車１台のみの場合」に非選択状態での販売ゲージ表示がレア1以上になるためフラグを立てる
			if( schema.cars.Length == 1 && schema.cars[0].mycar == true )
			{
				schema.no_sellable_item = true;
			}
			
			return schema;
		}

		/// <summary>
		/// max_rarity is the highest rarity among the selected cars. contain_aichaku_up_car becomes
		/// true when any selected car has aichaku_level above 1 or aichaku_xp above 0, so a level-1
		/// car with 0 xp does not count but one with 5 xp does. With nothing selected, sale_coin
		/// and sale_medal are never assigned.
		/// </summary>
		public ViewJson.Schema.SaleCarConfirm GetConfirmSchema()
		{
			ViewJson.Schema.SaleCarConfirm schema = new ViewJson.Schema.SaleCarConfirm();

			bool bAichakuUp = false;
			foreach( Car car in selectedCars )
			{
				schema.max_rarity = Math.Max( schema.max_rarity, car.raw.common.rarity );
				schema.sale_coin = salesCoin;
				schema.sale_medal = salesMedal;
				if(car.raw != null && car.raw.possession != null)
				{
					if(car.raw.possession.aichaku_level > 1 || car.raw.possession.aichaku_xp > 0)
					{
						bAichakuUp = true;
					}
				}
			}
			schema.contain_aichaku_up_car = bAichakuUp;

			return schema;
		}


		/// <summary>
		/// Passes the raw records through ViewJson.CarFilter.GetCarFilter, then builds a new holder
		/// for each record it returns. Each holder's flag is restored by matching its have_id
		/// against the ids that were selected beforehand.
		/// </summary>
		protected Car[] CarFilter (CarFilter.FilterType filter)
		{
			List<JalvoDex.JsonSchema.Response.Car> carList = new List<JalvoDex.JsonSchema.Response.Car>();
			List<int> selectedHaveIdList = new List<int>();
			List<Car> saleCarList = new List<Car>();

			foreach (Car saleCar in carArray) {
				carList.Add(saleCar.raw);
				if(saleCar.isSelected)
					selectedHaveIdList.Add(saleCar.raw.possession.have_id);
			}

			JalvoDex.JsonSchema.Response.Car[] filteredCars = ViewJson.CarFilter.GetCarFilter (carList.ToArray (), filter);


			foreach (JalvoDex.JsonSchema.Response.Car car in filteredCars) 
			{
				Car saleCar = new Car();
				saleCar.raw = car;
				foreach (int selectedId in selectedHaveIdList) {
					if(car.possession.have_id == selectedId)
					{
						saleCar.isSelected = true;
						break;
					}
				}
				saleCarList.Add (saleCar);
			}
			return saleCarList.ToArray ();

		}

		/// <summary>
		/// Compares the raw records with CarSortComparer; Array.Sort is not stable, so cars the
		/// comparer ranks equal may come in any order.
		/// </summary>
		protected void SortCars(ref Car[] cars, PlayerDataScript.GarageCarSort sort, PlayerDataScript.SortOrder sortOrder)
		{
			if( cars != null )
			{
				var comp = new CarSortComparer(sort,sortOrder);
				Array.Sort (cars, (x, y) => { return comp.Compare(x.raw, y.raw); });
			}
		}

		/// <summary>
		/// Builds a new array on each access, in carArray order.
		/// </summary>
		protected Car[] selectedCars
		{
			get
			{
				List<Car> list = new List<Car>();
				foreach( Car car in carArray )
				{
					if(car.isSelected)
					{
						list.Add( car );
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Sum of common.sale_price over the selected cars; salesMedal below sums common.sale_medal
		/// the same way.
		/// </summary>
		protected int salesCoin
		{
			get
			{
				int sum = 0;
				Car[] list = selectedCars;
				foreach( Car car in list )
				{
					sum += car.raw.common.sale_price;
				}
				return sum;
			}
		}

		protected int salesMedal
		{
			get
			{
				int sum = 0;
				Car[] list = selectedCars;
				foreach( Car car in list )
				{
					sum += car.raw.common.sale_medal;
				}
				return sum;
			}
		}


		/// <summary>
		/// Pairs a server car record with the local sale selection flag.
		/// </summary>
		protected class Car
		{
			public JalvoDex.JsonSchema.Response.Car raw;
			public bool isSelected;
		}
	}
}
