/*
 * Loads and saves the sort of the friend-battle list, kept in OutGamePlayerPrefs.friendBattle. The
 * load answers the page with the saved sort as JSON, and the save answers with an empty NextPage.
 */
using System.Collections.Generic;

public class HCFriendBattleSortScript : htmlSortControllerBase 
{
	private const string eventIDLoadSort = "OnLoadFriendBattleSort";
	private const string eventIDSaveSort = "OnSaveFriendBattleSort";
	
	private void OnLoadSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定
		
		string json = htmlSortControllerBase.makeLoadSortResponseJaon<PlayerDataScript.PlayerSort>(OutGamePlayerPrefs.friendBattle);
		webController.NextPage(json);
	}
	
	private void OnSaveSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定
		// After parsing, an Investment sort is replaced with LastLogin before the page moves on,
		// so Investment is never left stored for this list.
		this.ParseSaveSortArgument<PlayerDataScript.PlayerSort>(args, ref OutGamePlayerPrefs.friendBattle);
		if (OutGamePlayerPrefs.friendBattle.Sort == PlayerDataScript.PlayerSort.Investment)
		{
			OutGamePlayerPrefs.friendBattle.Sort = PlayerDataScript.PlayerSort.LastLogin;
		}
		
		webController.NextPage(null);
	}
	
	/// <summary>
	/// Each event id added here is removed with the same handler in RemoveEventHandler.
	/// </summary>
	public override void AddEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDLoadSort, OnLoadSort);
		ui.AddEventHandler(eventIDSaveSort, OnSaveSort);
	}
	
	public override void RemoveEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDLoadSort, OnLoadSort);
		ui.RemoveEventHandler(eventIDSaveSort, OnSaveSort);
	}
}
