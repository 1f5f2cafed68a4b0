/*
 * Loads and saves the sort of the friend list, kept in OutGamePlayerPrefs.friend. When enabled, it
 * also hides the car garage and requests the main menu music. The load answers the page with the
 * saved sort as JSON, and the save answers with an empty NextPage.
 */
using System.Collections.Generic;

public class HCFriendScript : htmlSortControllerBase 
{
	private const string eventIDLoadFriendSort = "OnLoadFriendSort";
	private const string eventIDSaveFriendSort = "OnSaveFriendSort";
	
	private void OnLoadFriendSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定
		
		string json = htmlSortControllerBase.makeLoadSortResponseJaon<PlayerDataScript.PlayerSort>(OutGamePlayerPrefs.friend);
		webController.NextPage(json);
	}
	
	private void OnSaveFriendSort(IDictionary<string, object> args)
	{
		OnUIEventHandlerBase(args, false);	// htmlControllerBase.onBackKeyByAndroidを呼ばないようにオプション設定
		// The parsed sort is written by reference into OutGamePlayerPrefs.friend.
		this.ParseSaveSortArgument<PlayerDataScript.PlayerSort>(args, ref OutGamePlayerPrefs.friend);
		if (OutGamePlayerPrefs.friendBattle.Sort == PlayerDataScript.PlayerSort.Investment)
		{
			OutGamePlayerPrefs.friendBattle.Sort = PlayerDataScript.PlayerSort.LastLogin;
		}
		
		webController.NextPage(null);
	}
	
	/// <summary>
	/// Runs each time the component is enabled, so the garage is hidden and the menu music is
	/// requested whenever this screen becomes active.
	/// </summary>
	private void OnEnable()
	{
		webController.displayCarGarage(false);
		webController.PlayBGM(WebController.BGM.MenuMain);
	}
	
	public override void AddEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.AddEventHandler(eventIDLoadFriendSort, OnLoadFriendSort);
		ui.AddEventHandler(eventIDSaveFriendSort, OnSaveFriendSort);
	}
	
	public override void RemoveEventHandler()
	{
		var ui = UIManagerScript.Instance;
		ui.RemoveEventHandler(eventIDLoadFriendSort, OnLoadFriendSort);
		ui.RemoveEventHandler(eventIDSaveFriendSort, OnSaveFriendSort);
	}
}
