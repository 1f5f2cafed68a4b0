/*
 * Answers the ranking-top event by passing the next page a JSON object with an "accessed" flag
 * taken from the stored preference. It then sets that preference to true, so later visits report
 * true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class HCRankingScript : htmlControllerBase
{
	private const string eventIDTop = "OnRankingTop";

	private void OnTop(IDictionary<string, object> args) {
		this.OnUIEventHandlerBase(args, false);

		// ランキング画面へのアクセス認証が行われるかどうかの情報...
		bool accessed = OutGamePlayerPrefs.rankingAccess;
		string json = this.CreateJson(accessed);

		// ページ遷移
		htmlControllerBase.webController.NextPage(json);

		// accessed を省略した場合に true にするフラグ。
		OutGamePlayerPrefs.rankingAccess = true;
	}

	private string CreateJson(bool accessed) {
		StringBuilder sb = new StringBuilder(128);
		sb.Append("{");
		// With a false flag the output is {"accessed": followed by the flag's ToJsonString text
		// and a closing brace.
		sb.Append("\"accessed\":").Append(accessed.ToJsonString());
		sb.Append("}");

		return sb.ToString();
	}

	public override void AddEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDTop, OnTop);
	}
	public override void RemoveEventHandler() {
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDTop, OnTop);
	}
}
