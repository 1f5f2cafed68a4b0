/*
 * Keeps the gift-box presents from a server response, marks the ones received after a receive
 * response, and pages the unreceived ones into schema objects for the box view. Paging goes
 * through GetMaxPage and GetNoReceivePresents, which count only presents not yet marked received.
 * Each page holds pageItemNum entries, and the page number is clamped into range. The total shown,
 * numPresents, starts from the server count and drops as receives succeed.
 */
using System;
using System.Collections.Generic;
using ViewJson.Schema;
using static JalvoDex.JsonSchema.Response.UserPresentsReceive;

namespace ViewJson
{
	public class UserPresents
	{
		/// <summary>
		/// Raw present plus a local flag that hides it from paging once received.
		/// </summary>
		public class Present
		{
			public JalvoDex.JsonSchema.Response.UserPresentsGetPresentsInfo.Present raw;
			public bool received;

			public Present(JalvoDex.JsonSchema.Response.UserPresentsGetPresentsInfo.Present raw)
			{
				this.raw = raw;
			}
		}
		
		private Present[] presentArray;
		private int numPresents;
		/// <summary>
		/// Public, so a change alters page size and page count on the next call.
		/// </summary>
		public int pageItemNum = 10;
		
		public UserPresents(JalvoDex.Protocol.UserPresentsGetPresentsInfo.Response res)
		{
			numPresents = res.raw.present_num;
			
			presentArray = new Present[res.raw.presents.Length];
			for (int cnt = 0; cnt < presentArray.Length; cnt++) {
				presentArray[cnt] = new Present(res.raw.presents[cnt]);
			}
		}
		
		/// <summary>
		/// Marks the present of each successful result as received; returns false if any result
		/// failed, and true for an empty result list.
		/// </summary>
		public bool MarkReceived (JalvoDex.Protocol.UserPresentsReceive.Response response)
		{
			bool result = true;
			foreach (Result r in response.raw.results) {
				if (r.result == (int)Result.RESULT.SUCCESS) {
					MarkReceived(r.present_no);
					continue;
				}
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// present_no values of the unreceived presents on one page, in list order.
		/// </summary>
		public int[] GetPresentNumbers(int page, PlayerDataScript.UserPresentsCategory category)
		{
			Present[] res = GetNoReceivePresents(page, category);
			int[] resArray = new int[res.Length];
			for (int cnt = 0; cnt < resArray.Length; cnt++) {
				resArray[cnt] = res[cnt].raw.present_no;
			}
			return resArray;
		}
		
		public PresentBox GetPresentBoxSchema(int page, PlayerDataScript.UserPresentsCategory category)
		{
			PresentBox res = new PresentBox();
			
			res.num = numPresents;
			res.category = Enum.GetName(typeof(PlayerDataScript.UserPresentsCategory), category);
			int pageMax = GetMaxPage(category);
			// Clamps the page, e.g. 0 becomes 1, and 5 becomes 3 when there are 3 pages;
			// GetNoReceivePresents clamps to the same value.
			page = Math.Max(page, 1);
			page = Math.Min(page, pageMax);
			res.page = page;
			res.page_max = pageMax;
			
			Present[] presents = GetNoReceivePresents(page, category);
			res.items = new PresentBox.Item[presents.Length];
			for (int cnt = 0; cnt < res.items.Length; cnt++) {
				PresentBox.Item item = new PresentBox.Item();
				res.items[cnt] = item;
				
				item.present_id = presents[cnt].raw.present_no;
				item.num = presents[cnt].raw.num;
				item.name_id = presents[cnt].raw.name_id;
				item.icon_path = presents[cnt].raw.icon_path;
				item.setumei_id = presents[cnt].raw.setumei_id;
				item.get_date = presents[cnt].raw.obtained_date;
			}
			return res;
		}
		
		/// <summary>
		/// Collects names for failed results; a failed present_no not in the list is skipped.
		/// </summary>
		public PresentBoxReceiveFail GetPresentBoxReceiveFailSchema(JalvoDex.Protocol.UserPresentsReceive.Response response)
		{
			PresentBoxReceiveFail res = new PresentBoxReceiveFail();
			
			List<ViewJson.Schema.PresentBoxReceiveFail.IgnoreItem> ignoreItems = new List<ViewJson.Schema.PresentBoxReceiveFail.IgnoreItem>();
			foreach (Result r in response.raw.results) {
				if (r.result == (int)Result.RESULT.SUCCESS) {
					continue;
				}
				Present present = GetPresent(r.present_no);
				if (present != null) {
					ViewJson.Schema.PresentBoxReceiveFail.IgnoreItem item = new ViewJson.Schema.PresentBoxReceiveFail.IgnoreItem();
					item.name_id = present.raw.name_id;
					ignoreItems.Add(item);
				}
			}
			res.ignore_items = ignoreItems.ToArray();
			
			return res;
		}
		
		private int GetMaxPage(PlayerDataScript.UserPresentsCategory category)
		{
			int itemNum = 0;
			foreach (Present present in presentArray) {
				if (CheckNoReceiveFilteredPresent(present, category)) {
					itemNum++;
				}
			}
			// Example with 10 per page: 25 unreceived gives 2, then 3 for the remainder; 20 gives
			// 2; 0 or 5 gives 1.
			int pageMax = itemNum / pageItemNum;
			if (pageMax < 1) {
				pageMax = 1;
			} else if (itemNum % pageItemNum != 0) {
				pageMax++;
			}
			return pageMax;
		}
		
		private Present GetPresent(int presentNo)
		{
			foreach (Present present in presentArray) {
				if (present.raw == null) {
					continue;
				}
				if (present.raw.present_no == presentNo) {
					return present;
				}
			}
			return null;
		}
		
		private Present[] GetNoReceivePresents(int page, PlayerDataScript.UserPresentsCategory category)
		{
			List<Present> send = new List<Present>();
			
			int pageMax = GetMaxPage(category);
			page = Math.Max(page, 1);
			page = Math.Min(page, pageMax);
			int count = 0;
			// count is the index among unreceived presents, so page 2 takes indexes 10–19 at 10
			// per page; the loop stops once the page is full.
			foreach (Present present in presentArray) {
				if (CheckNoReceiveFilteredPresent(present, category)) {
					if (count / pageItemNum == page - 1) {
						send.Add(present);
						if (send.Count == pageItemNum) {
							break;
						}
					}
					count++;
				}
			}
			return send.ToArray();
		}
		
		private bool CheckNoReceiveFilteredPresent(Present present, PlayerDataScript.UserPresentsCategory category)
		{
			// Only the received flag decides; the category argument does not change the result.
			return !present.received;
		}
		
		private void MarkReceived(int presentNo)
		{
			foreach (Present present in presentArray) {
				if (present.raw == null) {
					continue;
				}
				if (present.raw.present_no == presentNo) {
					present.received = true;
					// Decrements once per matching entry and never goes below 0.
					numPresents = Math.Max(numPresents - 1, 0);
				}
			}
		}
		
	}
}
