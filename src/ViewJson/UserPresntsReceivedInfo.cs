/*
 * Wraps the list of received presents from a server response and serves it page by page, filtered
 * by category. GetSchema clamps the requested page, counts the matching presents to get the page
 * total, and copies that page's items into the view schema.
 */
using System;
using System.Collections.Generic;

namespace ViewJson
{
	public class UserPresntsReceivedInfo
	{
		private Present[] presentArray;
		private int numPresents;

		/// <summary>
		/// Page size; GetMaxPage divides by it, so it must be above zero.
		/// </summary>
		public int pageItemNum = 10;

		/// <summary>
		/// Expects res.raw and its receives array to be set; each entry is wrapped in a Present.
		/// </summary>
		public UserPresntsReceivedInfo(JalvoDex.Protocol.UserPresentsGetReceivedInfo.Response res)
		{
			numPresents = res.raw.receives.Length;
			presentArray = new Present[numPresents];
			for (int i = 0; i < presentArray.Length; ++i)
			{
				presentArray[i] = new Present(res.raw.receives[i]);
			}
		}

		public class Present
		{
			public JalvoDex.JsonSchema.Response.UserPresentsGetReceivedInfo.Receive raw;
			public Present(JalvoDex.JsonSchema.Response.UserPresentsGetReceivedInfo.Receive raw)
			{
				this.raw = raw;
			}
		}

		public ViewJson.Schema.PresentBoxReceivedInfo GetSchema(int page, PlayerDataScript.UserPresentsCategory category)
		{
			ViewJson.Schema.PresentBoxReceivedInfo schema = new ViewJson.Schema.PresentBoxReceivedInfo();

			// Uses the enum member's name as a string, such as "All".
			schema.category = Enum.GetName (typeof(PlayerDataScript.UserPresentsCategory), category);

			int pageMax = GetMaxPage (category);

			// Clamps the page into the range 1 to pageMax: a request for page 0 becomes 1, and
			// page 9 with three pages becomes 3.
			page = Math.Max (page, 1);
			page = Math.Min (page, pageMax);

			schema.page = page;
			schema.page_max = pageMax;

			Present[] presents = GetPresents (page, category);

			schema.items = new ViewJson.Schema.PresentBoxReceivedInfo.Item[presents.Length];
			for( int i = 0; i < schema.items.Length; ++i )
			{
				ViewJson.Schema.PresentBoxReceivedInfo.Item item = new ViewJson.Schema.PresentBoxReceivedInfo.Item();
				schema.items[i] = item;

				item.name_id = presents[i].raw.name_id;
				item.icon_path = presents[i].raw.icon_path;
				item.setumei_id = presents[i].raw.setumei_id;
				item.num = presents[i].raw.num;
				item.get_date = presents[i].raw.obtained_date;
				item.receive_date = presents[i].raw.received_date;
			}
			return schema;
		}


		/// <summary>
		/// Ceiling division with a floor of 1. For example, 25 matches at 10 per page give 2 plus 1
		/// for the remainder, so 3; 10 matches give exactly 1; 0 or 5 matches give 1.
		/// </summary>
		private int GetMaxPage(PlayerDataScript.UserPresentsCategory category)
		{
			int maxCount = 0;

			foreach( Present present in presentArray )
			{
				if( CheckFilteredPresent( present, category ) )
				{
					++maxCount;
				}
			}

			int pageMax = maxCount / pageItemNum;
			if( pageMax < 1 )
			{
				pageMax = 1;
			}
			else if( maxCount % pageItemNum != 0 )
			{
				++pageMax;
			}

			return pageMax;
		}

		private Present[] GetPresents(int page, PlayerDataScript.UserPresentsCategory category)
		{
			List<Present> list = new List<Present>();

			int pageMax = GetMaxPage( category );

			page = Math.Max (page, 1);
			page = Math.Min (page, pageMax);

			int count = 0;
			foreach (Present present in presentArray) 
			{
				if(CheckFilteredPresent( present, category ))
				{
					// count numbers only matching presents, so page 3 takes matches 20 to 29 and
					// stops after ten.
					if( count / pageItemNum == page - 1 )
					{
						list.Add(present);
						if( list.Count == pageItemNum )
						{
							break;
						}
					}
					++count;
				}
			}

			return list.ToArray ();
		}

		/// <summary>
		/// Maps a category to the object_type values it covers; any other category gets an empty
		/// array and matches nothing.
		/// </summary>
		private int[] GetObjectTypesFromCategory(PlayerDataScript.UserPresentsCategory category)
		{
			int[] array = new int[0];
			switch (category) {
			case PlayerDataScript.UserPresentsCategory.All:		array = new int[] { 1, 2, 3, 4, 5, 6, 7, 8 };	break;
			case PlayerDataScript.UserPresentsCategory.Car:		array = new int[] { 1 };						break;
			case PlayerDataScript.UserPresentsCategory.Parts:	array = new int[] { 3, 4, 6 };					break;
			case PlayerDataScript.UserPresentsCategory.Item:	array = new int[] { 2, 5, 7, 8 };				break;
			}
			return array;
		}


		private bool CheckFilteredPresent(Present present, PlayerDataScript.UserPresentsCategory category)
		{
			bool bSelected = false;

			// All skips the type lookup, so it also accepts object types outside 1 to 8.
			if( category == PlayerDataScript.UserPresentsCategory.All )
			{
				bSelected = true;
			}
			else
			{
				int[] objectTypes = GetObjectTypesFromCategory( category );
				if( Array.IndexOf( objectTypes, present.raw.object_type ) >= 0 )
				{
					bSelected = true;
				}
			}

			return bSelected;
		}
	}
}
